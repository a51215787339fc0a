// Stand-in for the ticketing backend's sale and ticket rules: cart checks, orders, the billing stand-in, invoices,
// ticket issue with a server signature, and validations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FenleVik.Api.Models;
using Microsoft.AspNetCore.Http;
using static FenleVik.Api.Models.Ticket;

namespace FenleVik.Server
{
    public partial class ServerState
    {
        private class Sale
        {
            public Account Account;
            public Order Order;
            public bool Paid, SaveCard;
            public CardType Scheme;
        }

        private readonly List<Sale> sales = new List<Sale>();
        private readonly Dictionary<string, Sale> payments = new Dictionary<string, Sale>();
        private readonly byte[] signKey = RandomNumberGenerator.GetBytes(32);

        private Product FindProduct(int id) => Data.Catalog.SelectMany(e => e.Products).FirstOrDefault(p => p.Id == id);

        private IResult CheckCart(Account a, List<CartProduct> lines)
        {
            foreach (var line in lines)
            {
                var product = FindProduct(line.Id);
                if (product == null)
                    return Error(404, 9001, $"Product {line.Id} not found");
                if (product.Profiles.All(p => p.Id != line.ProfileId))
                    return Error(404, 7003, $"Profile {line.ProfileId} not found for product {product.Name}");
                if (DateTime.UtcNow < product.StartSellingDate)
                    return Error(400, 9002, $"Product {product.Name} is not yet on sale");
                if (DateTime.UtcNow > product.StopSellingDate)
                    return Error(400, 9003, $"Product {product.Name} is not on sale any more");
                var bought = sales.Where(s => s.Paid && s.Account == a).SelectMany(s => s.Order.Products).Where(p => p.ProductId == product.Id).Sum(p => p.Quantity);
                if (lines.Where(l => l.Id == product.Id).Sum(l => l.Quantity) + bought > product.MaxSaleNumberPerCustomer)
                    return Error(400, 10006, $"Product {product.Name} is limited to {product.MaxSaleNumberPerCustomer} per customer");
            }
            return null;
        }

        public IResult GetCart(Account a) => a.Cart == null ? Error(404, 9004, "No cart") : Ok(new Cart(a.Cart));

        public IResult SaveCart(Account a, Cart cart)
        {
            var lines = cart.Products.ToList();
            var error = CheckCart(a, lines);
            if (error != null)
                return error;
            a.Cart = lines;
            return Results.Ok();
        }

        private IResult CheckPurchase(Account a) =>
            a.Cart == null || a.Cart.Count == 0 ? Error(400, 10001, "The cart is empty") : CheckCart(a, a.Cart);

        /// <summary>Free order: 204 and tickets at once. Otherwise a redirect to the billing stand-in's page.</summary>
        public IResult Purchase(Account a, PurchaseOrder order)
        {
            var error = CheckPurchase(a);
            if (error != null)
                return error;
            var sale = NewSale(a, order);
            if (sale.Order.TotalPrice == 0)
            {
                Pay(sale);
                return Results.NoContent();
            }
            var key = Guid.NewGuid().ToString("N");
            payments[key] = sale;
            return Results.Redirect("/api/mobile/sale/payment/" + key);
        }

        public IResult PurchaseWithStoredCard(Account a, PurchaseOrder order)
        {
            var error = CheckPurchase(a);
            if (error != null)
                return error;
            if (a.Customer.CardType == null)
                return Error(400, 10003, "No stored card");
            if (!PaymentAnswersPaid)
                return Error(400, 10002, "Payment refused");
            Pay(NewSale(a, order));
            return Results.Ok();
        }

        /// <summary>Billing stand-in: the page leads (meta refresh) to the refused result unless payments answer paid.</summary>
        public IResult PaymentPage(string key)
        {
            if (!payments.TryGetValue(key, out var sale))
                return Results.NotFound();
            if (PaymentAnswersPaid)
                Pay(sale);
            var url = (sale.Paid ? "https://success.checkout.example/" : "https://refused.checkout.example/") + "?order=" + sale.Order.Id;
            return Results.Content(FormattableString.Invariant(
                $"<html><head><meta http-equiv=\"refresh\" content=\"0; url={url}\"></head><body>Card payment of {sale.Order.TotalPrice:0.00} EUR, order {sale.Order.Id}</body></html>"),
                "text/html");
        }

        private Sale NewSale(Account a, PurchaseOrder order)
        {
            var lines = a.Cart.Select(l =>
            {
                var product = FindProduct(l.Id);
                var profile = product.Profiles.First(p => p.Id == l.ProfileId);
                var unit = Math.Round(profile.Price * (1 + profile.ValueAddedTax / 100), 2);
                var basePrice = Math.Round(profile.Price * l.Quantity, 2);
                var total = Math.Round(unit * l.Quantity, 2);
                return new OrderProduct
                {
                    Id = ++lastId, ProductId = product.Id, ProfileId = profile.Id, Quantity = l.Quantity, ProductName = product.Name, ProfileName = profile.Name,
                    Price = unit, BasePrice = basePrice, ValueAddedTax = Math.Round(total - basePrice, 2), TotalPrice = total
                };
            }).ToList();
            var sale = new Sale
            {
                Account = a, SaveCard = order.SaveCard, Scheme = order.Scheme,
                Order = new Order
                {
                    Id = ++lastId, Date = DateTime.UtcNow, Products = lines, BasePrice = Math.Round(lines.Sum(l => l.BasePrice), 2),
                    ValueAddedTax = Math.Round(lines.Sum(l => l.ValueAddedTax), 2), TotalPrice = Math.Round(lines.Sum(l => l.TotalPrice), 2)
                }
            };
            sales.Add(sale);
            return sale;
        }

        private void Pay(Sale sale)
        {
            if (sale.Paid)
                return;
            sale.Paid = true;
            sale.Order.Date = DateTime.UtcNow;
            var c = sale.Account.Customer;
            if (sale.SaveCard)
            {
                c.CardType = sale.Scheme == CardType.Visa ? "VISA" : sale.Scheme == CardType.Mastercard ? "MASTERCARD" : "CB";
                c.CardDate = DateTime.UtcNow.AddYears(3).ToString("MMyy");
                c.CardLastTwoDigits = RandomNumberGenerator.GetInt32(100).ToString("00");
            }
            foreach (var line in sale.Order.Products)
                for (var i = 0; i < line.Quantity; i++)
                    sale.Account.Tickets.Add(NewTicket(sale.Order.Id, line));
        }

        private Ticket NewTicket(int orderId, OrderProduct line)
        {
            var kind = Data.TicketKinds.First(k => k.ProductId == line.ProductId);
            var t = Clone(kind.Ticket);
            t.Id = ++lastId;
            t.ProductId = line.ProductId;
            t.ProfileId = line.ProfileId;
            t.OrderId = orderId;
            t.CreatedOn = t.StartingDate = DateTime.UtcNow;
            t.ExpirationDate = t.CreatedOn.AddDays(kind.ValidityDays);
            t.Validations = new List<Validation>();
            t.Sign = Convert.ToBase64String(HMACSHA256.HashData(signKey,
                Encoding.UTF8.GetBytes($"{t.Id}|{t.ProductId}|{t.ProfileId}|{t.OrderId}|{t.Type}|{t.CreatedOn:O}|{t.ExpirationDate:O}")));
            return t;
        }

        private IEnumerable<Order> Orders(Account a) => sales.Where(s => s.Paid && s.Account == a).Select(s => s.Order);

        public IResult GetOrders(Account a) => Ok(Orders(a));

        public IResult GetOrder(Account a, int id) =>
            Orders(a).FirstOrDefault(o => o.Id == id) is Order o ? Ok(o) : Error(404, 9005, "Order not found");

        public IResult Invoice(Account a, int id)
        {
            if (!(Orders(a).FirstOrDefault(o => o.Id == id) is Order o))
                return Error(404, 9005, "Order not found");
            var lines = new List<string> { FormattableString.Invariant($"FenleVik invoice, order {o.Id}, {o.Date:yyyy-MM-dd HH:mm} UTC"), "" };
            lines.AddRange(o.Products.Select(p => FormattableString.Invariant($"{p.Quantity} x {p.ProductName} ({p.ProfileName}): {p.TotalPrice:0.00} EUR")));
            lines.Add(FormattableString.Invariant($"Total excl. VAT {o.BasePrice:0.00} EUR, VAT {o.ValueAddedTax:0.00} EUR, total {o.TotalPrice:0.00} EUR"));
            return Results.File(Pdf(lines), "application/pdf", $"invoice-{o.Id}.pdf");
        }

        /// <summary>A one-page PDF holding the given lines of text.</summary>
        private static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = "BT /F1 12 Tf 50 800 Td 16 TL " + string.Concat(lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") ' ")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        public IResult GetTickets(Account a) => Ok(a.Tickets.Select(WithStatus));

        public IResult GetTicket(Account a, int id) =>
            a.Tickets.FirstOrDefault(t => t.Id == id) is Ticket t ? Ok(WithStatus(t)) : Error(404, 3001, "Ticket not found");

        /// <summary>New until first validated, then Activated; Terminated once its time (and tokens) are used; Expired after its expiry date.</summary>
        private static Ticket WithStatus(Ticket t)
        {
            var now = DateTime.UtcNow;
            t.Status = now > t.ExpirationDate ? TicketStatus.Expired
                : t.EndingDate != default && now > t.EndingDate && (t.Type != TicketType.TokenTicket || t.TokenCount == 0) ? TicketStatus.Terminated
                : t.Validations.Any() ? TicketStatus.Activated
                : TicketStatus.New;
            return t;
        }

        /// <summary>Validates in order; ticketId is given for one validation, else each carries its own. Stops at the first refusal.</summary>
        public IResult Validate(Account a, IEnumerable<ValidationInfo> infos, int? ticketId = null)
        {
            foreach (var info in infos)
            {
                var t = a.Tickets.FirstOrDefault(x => x.Id == (ticketId ?? info.TicketId));
                if (t == null)
                    return Error(404, 3001, "Ticket not found");
                var error = Validate(t, info);
                if (error != null)
                    return Ok(error, 400);
            }
            return Results.Ok();
        }

        /// <summary>A validation with tokens starts a journey; one with no token is a connection within the running journey.</summary>
        private ValidationError Validate(Ticket t, ValidationInfo info)
        {
            var date = info.DeviceDate.ToUniversalTime();
            var journey = t.Validations.Where(v => v.TokenNumber > 0).OrderBy(v => v.DeviceValidationDate).LastOrDefault();
            var inJourney = journey != null && date <= journey.DeviceValidationDate.AddMinutes(t.MaximumJourneyDuration);
            var (code, message) =
                info.TokenNumber < 0 ? (3007, "Invalid token number")
                : date < t.StartingDate ? (3016, "Validation before the ticket's starting date")
                : date > t.ExpirationDate ? (3010, "Ticket expired")
                : t.Type != TicketType.TokenTicket && t.EndingDate != default && date > t.EndingDate ? (3011, "Ticket terminated")
                : info.TokenNumber == 0 && !inJourney ? (3007, "No token given and no journey running")
                : info.TokenNumber == 0 && t.Validations.Count(v => v.TokenNumber == 0 && v.DeviceValidationDate >= journey.DeviceValidationDate) >= P.TicketMaxTransferCount ? (3013, "Maximum connections reached")
                : t.Type == TicketType.TokenTicket && info.TokenNumber > 0 && t.TokenCount == 0 ? (3009, "No token left")
                : t.Type == TicketType.TokenTicket && info.TokenNumber > t.TokenCount ? (3008, "Not enough tokens")
                : t.Type == TicketType.TimeTicket && info.TokenNumber > 0 && journey != null ? (3012, "Ticket already used")
                : (0, null);
            if (code != 0)
                return new ValidationError { Code = code, Message = message };

            t.Validations = t.Validations.Append(new Validation
            {
                Id = ++lastId, Latitude = info.Latitude, Longitude = info.Longitude, TokenNumber = info.TokenNumber,
                DeviceValidationDate = date, ServerValidationDate = DateTime.UtcNow
            }).ToList();
            if (info.TokenNumber > 0)
            {
                if (t.Type == TicketType.TokenTicket)
                    t.TokenCount -= info.TokenNumber;
                if (t.Type != TicketType.DateTicket)
                    t.EndingDate = date.AddMinutes(t.MaximumJourneyDuration);
                else if (t.EndingDate == default)
                    t.EndingDate = t.DurationType switch
                    {
                        TicketDurationType.Minute => date.AddMinutes(t.Duration),
                        TicketDurationType.Week => date.AddDays(t.Duration * 7),
                        TicketDurationType.Month => date.AddDays(t.Duration * 31),
                        TicketDurationType.Year => date.AddDays(t.Duration * 365),
                        _ => date.AddDays(t.Duration)
                    };
            }
            return null;
        }
    }
}
