/*
 * Declares UI-testing override choices: which kind of attachment error to force, and whether a
 * feature flag is left alone, enabled or disabled.
 */
using Serilog;
using CyviVex;
using CyviVex.NamedPipes;
using CyviVex.Remoting;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.Creation;
using Breeze2.ViewModels.Home;
using Breeze2.Views.Call;
using System.Windows;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.UITesting
{
    public enum AttachmentErrorOverrideStatus
    {
        GenericAttachmentError,
		SpecificAttachmentError,
    }

    public enum FeatureFlagOverrideStatus
    {
        NoOverride,
        Enabled,
        Disabled
    }

}
