/*
 * Builds two integration status panels, one preset to Microsoft and one to Google, and hands each
 * the parent's update and clear commands.
 */
using CyviVex.Common;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class IntegrationTestingViewModel : TestingViewModel {
        public IntegrationTestingViewModel() {
            // Each read of UpdateVMCommand and ClearVMCommand creates a new command, so the two
            // children receive separate instances rather than one shared object.
            Microsoft = new IntegrationStatusTestingViewModel {
                Provider = ECAPIIntegration.Microsoft,
                UpdateVMCommand = UpdateVMCommand,
                ClearVMCommand = ClearVMCommand,
            };
            
            Google = new IntegrationStatusTestingViewModel {
                Provider = ECAPIIntegration.Google,
                UpdateVMCommand = UpdateVMCommand,
                ClearVMCommand = ClearVMCommand,
            };
        }
        
        public IntegrationStatusTestingViewModel Microsoft { get; }
        public IntegrationStatusTestingViewModel Google    { get; }

        public AsyncCommand UpdateVMCommand => new AsyncCommand(async _ => { });
        public BasicCommand ClearVMCommand => new BasicCommand( param => { });
    }
}
