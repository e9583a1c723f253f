/*
 * Base for the testing models; it creates the settings and debug interfaces on first access, over
 * the client of the shared window model's main controller.
 */
using CyviVex.ECAPI.Enums;
using CyviVex.Common;
using Breeze2.Controller.ECAPI;

namespace Breeze2.ViewModels.UITesting
{
    public class TestingViewModel : ViewModel
    {
        private IEcapiSettingsInterface _settings;
        private IEcapiDebugInterface _debug;

        protected IEcapiSettingsInterface Settings { get => _settings ??= new EcapiSettingsInterface(TestingWindowViewModel.Base.mc.EcapiClient); }
        protected IEcapiDebugInterface Debug { get => _debug ??= new EcapiDebugInterface(TestingWindowViewModel.Base.mc.EcapiClient); }
    }
}
