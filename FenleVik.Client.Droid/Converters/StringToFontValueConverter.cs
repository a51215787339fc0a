/*
 * Binding converter that turns a short font name into an EffraStd Typeface loaded from the app's
 * assets, keeping each loaded font in a static cache.
 */
using Android.App;
using Android.Graphics;
using MvvmCross.Platform.Converters;
using System;
using System.Collections.Generic;

namespace FenleVik.Client.Droid.Converters
{
    public class StringToFontValueConverter : MvxValueConverter<string, Typeface>
    {
        /// <summary>
        /// The cache is static, so every converter instance reuses a Typeface once it has been
        /// loaded.
        /// </summary>
        private static readonly Dictionary<string, Typeface> Cache = new Dictionary<string, Typeface>();

        protected override Typeface Convert(string fontName, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The name is normalized before lookup, so "Bold" and "font/EffraStd-Bold.ttf"
                // both resolve to the same asset path and cache key.
                if (!fontName.StartsWith("font/EffraStd-"))
                    fontName = "font/EffraStd-" + fontName;
                if (!fontName.EndsWith(".ttf"))
                    fontName += ".ttf";

                if (!Cache.ContainsKey(fontName))
                    Cache[fontName] = Typeface.CreateFromAsset(Application.Context.Assets, fontName);

                return Cache[fontName];
            }
            catch (Exception)
            {
                // Any failure, including a null name or a missing asset, falls back to the default
                // typeface; failed names are not cached and are retried on each call.
                return Typeface.Default;
            }
        }
    }
}
