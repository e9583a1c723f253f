/*
 * Contract for setting values per key, resolving keys, and exposing observable parameters.
 */
using CyviVex.Common;

namespace CyviVex.Controls.L10n
{
    public interface IL10n
    {
        void SetL10nValues(string key, params object[] values);

        string L10nise(string key);

        ObservableDictionary<string, L10nList> L10nParams { get; }
    }
}
