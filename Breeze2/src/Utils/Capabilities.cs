/*
 * Tracks endpoint capabilities and proxy support from incoming state and notifies weakly held
 * subscribers on change. ConsumeState applies a new capability map only when the endpoint counter
 * advances, then syncs the proxy flag, raising at most one event per call with the shared
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WeakEvent;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;


namespace Breeze2.Utils {
  public class ExtendedCapabilities {
    public bool PrivateProxy { get; set; }

    public bool Proxy => PrivateProxy;

    private Dictionary<ECAPIEndpointCapability, bool> EndpointCapabilities { get; set; } = new Dictionary<ECAPIEndpointCapability, bool>();

    /// <summary>
    /// Capabilities missing from the map read as false.
    /// </summary>
    public bool Get(ECAPIEndpointCapability capability) {
      if (EndpointCapabilities.TryGetValue(capability, out bool result)) {
        return result;
      }
      return false;
    }

    public void Update(Dictionary<ECAPIEndpointCapability, bool> caps) {
      // Replaces the whole map, so entries absent from caps are dropped.
      EndpointCapabilities = caps;
    }
  }

  public class Capabilities {
    public static event EventHandler<ExtendedCapabilities> CapabilitiesChanged {
      add {
        _eventSource.Subscribe(value);
        // A new handler gets the current state immediately, with a null sender.
        value?.Invoke(null, ExtendedCapabilities);
      }
      remove {
        _eventSource.Unsubscribe(value);
      }
    }
    private static readonly WeakEventSource<ExtendedCapabilities> _eventSource = new WeakEventSource<ExtendedCapabilities>();

    private static void Notify() {
      _eventSource.Raise(null, ExtendedCapabilities);
    }

    public static ExtendedCapabilities ExtendedCapabilities { get; } = new ExtendedCapabilities();

    private static long _endpointCounter = 0;

    public static async Task ConsumeState(State state) {
      bool update = false;
      EndpointStateSection es = state.Endpoint;
      // Stale or repeated sections are skipped: stored 5, incoming 5 ignored, incoming 6 applied.
      if (es.Counter > _endpointCounter) {
        // A null map becomes empty, so every capability reads false.
        ExtendedCapabilities.Update(es.Capabilities ?? new Dictionary<ECAPIEndpointCapability, bool>());
        _endpointCounter = es.Counter;
        update = true;
      }

      // Missing proxy setup counts as unsupported.
      bool supported = state.Setup.Proxy?.Supported ?? false;
      if (supported != ExtendedCapabilities.Proxy) {
        ExtendedCapabilities.PrivateProxy = supported;
        update = true;
      }

      if (update) {
        Notify();
      }
    }
  }
}
