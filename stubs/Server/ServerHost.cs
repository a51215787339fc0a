// Stand-in for the ticketing backend: the HTTP routes of every call the app's REST clients make, under /api/, on ASP.NET Core.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenleVik.Api.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenleVik.Server
{
    public sealed class ServerHost : IAsyncDisposable
    {
        private ServerHost(WebApplication app, ServerState state)
        {
            App = app;
            State = state;
        }

        public WebApplication App { get; }
        public ServerState State { get; }

        /// <summary>The address the server listens on, ending with '/'.</summary>
        public string BaseUrl => App.Urls.First().TrimEnd('/') + "/";

        /// <summary>Starts a quiet server in-process, e.g. on "http://127.0.0.1:0" (a free port).</summary>
        public static ServerHost Start(string url)
        {
            var state = new ServerState();
            var app = Build(new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" }, state);
            app.StartAsync().GetAwaiter().GetResult();
            return new ServerHost(app, state);
        }

        public ValueTask DisposeAsync() => App.DisposeAsync();

        public static WebApplication Build(string[] args, ServerState s)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            if (app.Configuration["TokenLifetime"] is string lifetime) s.TokenLifetime = TimeSpan.Parse(lifetime, CultureInfo.InvariantCulture);
            var api = app.MapGroup("/api");

            app.MapGet("/pages/{name}", (string name) => s.Data.Pages.TryGetValue(name, out var html) ? Results.Content(html, "text/html") : Results.NotFound());
            api.MapGet("/mobile/param/prefix", () => ServerState.Ok(s.Data.Countries));
            api.MapGet("/mobile/param/parameters", (HttpRequest r) => s.GetParameters($"{r.Scheme}://{r.Host}/"));
            api.MapGet("/mobile/misc/dateTime", () => ServerState.Ok(new Misc { MiscDateTime = DateTime.UtcNow }));

            api.MapGet("/mobile/customer/otp/{msisdn}/{deviceId}/request", (string msisdn, string deviceId) => s.Locked(() => s.RequestOtp(msisdn, deviceId)));
            api.MapPost("/mobile/customer/otp/{msisdn}/{deviceId}/validate/{code}", (string msisdn, string deviceId, string code) => s.Locked(() => s.ValidateOtp(msisdn, deviceId, code)));
            api.MapPost("/mobile/customer/{uuid}/signup", async (string uuid, HttpRequest r) => { var c = await Body<Customer>(r); return s.Locked(() => s.SignUp(uuid, c)); });
            api.MapPost("/mobile/customer/{uuid}/signin", async (string uuid, HttpRequest r) => { var c = await Body<Customer>(r); return s.Locked(() => s.SignIn(uuid, c)); });
            api.MapPost("/mobile/customer/resetPassword", async (HttpRequest r) => { var c = await Body<Customer>(r); return s.Locked(() => s.MailTo(c, true)); });
            api.MapPost("/mobile/customer/lostAccount", async (HttpRequest r) => { var c = await Body<Customer>(r); return s.Locked(() => s.MailTo(c, false)); });
            api.MapGet("/mobile/customer/customer", (HttpRequest r) => s.Authed(r, s.GetCustomer));
            api.MapPut("/mobile/customer/customer", async (HttpRequest r) => { var c = await Body<Customer>(r); return s.Authed(r, a => s.UpdateCustomer(a, c)); });
            api.MapGet("/mobile/customer/profiles", () => ServerState.Ok(s.Profiles()));
            api.MapGet("/mobile/customer/features", () => ServerState.Ok(new List<Feature>()));
            api.MapPost("/mobile/customer/deleteCard", (HttpRequest r) => s.Authed(r, s.DeleteCard));

            api.MapPost("/security/login", async (HttpRequest r) => { var j = await Body<JObject>(r); return s.Locked(() => s.LogIn((string)j["username"], (string)j["password"])); });
            api.MapGet("/security/login/refresh", (HttpRequest r) => s.Locked(() => s.Refresh(r)));

            api.MapGet("/mobile/catalog/categories", (HttpRequest r) => s.Authed(r, a => ServerState.Ok(s.Data.Catalog)));
            api.MapGet("/mobile/catalog/{operatorId:int}/categories", (int operatorId, HttpRequest r) => s.Authed(r, a => ServerState.Ok(s.Data.Catalog)));
            api.MapGet("/mobile/catalog/lastModificationDate", (HttpRequest r) => s.Authed(r, a => ServerState.Ok(new CatalogLastModified { LastModificationDate = s.Data.LastModificationDate })));

            api.MapGet("/mobile/sale/cart", (HttpRequest r) => s.Authed(r, s.GetCart));
            api.MapPost("/mobile/sale/cart", async (HttpRequest r) => { var c = await Body<Cart>(r); return s.Authed(r, a => s.SaveCart(a, c)); });
            api.MapPost("/mobile/sale/cart/purchase", async (HttpRequest r) => { var o = await Body<PurchaseOrder>(r); return s.Authed(r, a => s.Purchase(a, o)); });
            api.MapPost("/mobile/sale/cart/purchaseWithStoredCard", async (HttpRequest r) => { var o = await Body<PurchaseOrder>(r); return s.Authed(r, a => s.PurchaseWithStoredCard(a, o)); });
            api.MapGet("/mobile/sale/payment/{key}", (string key) => s.Locked(() => s.PaymentPage(key)));
            api.MapGet("/mobile/sale/orders", (HttpRequest r) => s.Authed(r, s.GetOrders));
            api.MapGet("/mobile/sale/orders/{id:int}", (int id, HttpRequest r) => s.Authed(r, a => s.GetOrder(a, id)));
            api.MapGet("/mobile/sale/orders/{id:int}/invoice", (int id, HttpRequest r) => s.Authed(r, a => s.Invoice(a, id)));

            api.MapGet("/mobile/ticket/tickets", (HttpRequest r) => s.Authed(r, s.GetTickets));
            api.MapGet("/mobile/ticket/{id:int}", (int id, HttpRequest r) => s.Authed(r, a => s.GetTicket(a, id)));
            api.MapPost("/mobile/ticket/tickets/{id:int}/validate", async (int id, HttpRequest r) => { var v = await Body<ValidationInfo>(r); return s.Authed(r, a => s.Validate(a, new[] { v }, id)); });
            api.MapPost("/mobile/ticket/tickets/validate", async (HttpRequest r) => { var v = await Body<List<ValidationInfo>>(r); return s.Authed(r, a => s.Validate(a, v)); });
            api.MapPost("/mobile/ticket/check", (HttpRequest r) => s.Authed(r, a => ServerState.Ok(new CheckResponse())));
            return app;
        }

        private static async Task<T> Body<T>(HttpRequest r) =>
            JsonConvert.DeserializeObject<T>(await new StreamReader(r.Body).ReadToEndAsync(), ServerState.Json);
    }
}
