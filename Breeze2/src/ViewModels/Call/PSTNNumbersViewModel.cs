/*
 * Holds one country code's dial-in numbers for display, with a localised country name looked up
 * from the code. The constructor sets all three values once, through private setters that skip
 * unchanged values.
 */
using System.Collections.Generic;
using System.Diagnostics;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Call {
  public class PSTNNumbersViewModel : ViewModel {
    public string Code {
      get { return _Code; }
      private set {
        if (string.Equals(_Code, value, System.StringComparison.Ordinal)) return;
        _Code = value;
        Changed();
      }
    }

    public string Name {
      get { return _Name; }
      private set {
        if (string.Equals(_Name, value, System.StringComparison.Ordinal)) return;
        _Name = value;
        Changed();
      }
    }

    public List<PSTNNumber> Numbers {
      get { return _Numbers; }
      private set {
        // Static Equals on a List compares references, so passing the same list object with new
        // contents raises no notification.
        if (Equals(Numbers, value)) return;
        _Numbers = value;
        Changed();
      }
    }

    public PSTNNumbersViewModel(string code, List<PSTNNumber> numbers) {
      Code = code;
      Name = L10nise("imported_country_code_" + code);
      Numbers = numbers;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _Code;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _Name;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    List<PSTNNumber> _Numbers;
  }

}
