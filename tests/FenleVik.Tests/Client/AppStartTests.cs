/*
 * Checks how AppStart routes a launch based on the stored settings. A fake presenter records the
 * view model type of each navigation request instead of showing views. AppStart is started four
 * times, each time after one more setting is set in a fresh HOME folder. The test expects the
 * phone check, sign-up, login and token stages in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenleVik.Client.Core;
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Xunit;

namespace FenleVik.Tests.Client
{
    [Collection("HOME")]
    public class AppStartTests
    {
        private class RecordingPresenter : IMvxViewPresenter
        {
            /// <summary>
            /// Collects the requested view model types in order; hints are ignored.
            /// </summary>
            public readonly List<Type> Shown = new List<Type>();
            public void Show(MvxViewModelRequest request) => Shown.Add(request.ViewModelType);
            public void ChangePresentation(MvxPresentationHint hint) { }
        }

        [Fact]
        public void Start_RoutesByPhoneCheckSignUpAndToken()
        {
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            try
            {
                // A fresh random HOME folder makes AppSettings start from its defaults.
                string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(home);
                Environment.SetEnvironmentVariable("HOME", home);
                // Resets the IoC container so the recording presenter is the one registered.
                MvxSimpleIoCContainer.Initialize();
                var presenter = new RecordingPresenter();
                Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);

                new AppStart().Start();
                AppSettings.IsPhoneChecked = true;
                new AppStart().Start();
                AppSettings.IsSignUpRequired = false;
                new AppStart().Start();
                AppSettings.AuthToken = "token";
                new AppStart().Start();

                // With nothing set, Start routes to phone activation; a checked phone leads to
                // sign-up; no sign-up leads to login; a token leads to app initialization.
                Assert.Equal(new[] { typeof(PhoneActivationViewModel), typeof(SignUpAskViewModel), typeof(LogInViewModel), typeof(AppInitializationViewModel) }, presenter.Shown);
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", oldHome);
            }
        }
    }
}
