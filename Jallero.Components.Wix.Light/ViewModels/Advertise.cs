/*
 * Decides from a stored engine condition whether an advertising banner is shown, and if so
 * resolves the banner image path against the core's current location.
 */
using System;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Jallero.Components.Wix.Core;

namespace Jallero.Components.Wix.Light.ViewModels
{
    using Core = Jallero.Components.Wix.Core.Core;

    public class Advertise
    {
        private const string DefaultBannerPath = "banner.png";
        private const string ShowAdsConditionVarName = "showadscondition";
        private const string BannerVarName = "banner";

        public Advertise(Engine engine)
        {
            try
            {
                ShowAds = engine.EvaluateStoredCondition(ShowAdsConditionVarName);
            }
            catch (Exception e)
            {
                // If evaluating the condition throws, the error is logged and ShowAds stays false,
                // so Banner remains null.
                Core.Current.WriteError("Could not evaluate condition. {0}", e);
            }

            if (ShowAds)
            {
                // Falls back to banner.png when the engine has no banner variable; Path.Combine
                // returns the value unchanged if it is already rooted.
                var banner = engine.StringVariables.GetValueOrDefault(BannerVarName, DefaultBannerPath);
                Banner = Path.Combine(Core.Current.CurrentLocation, banner);
            }
        }


        public bool ShowAds { get; }
        public string Banner { get; }
    }
}
