namespace CyviVex.ECAPI.Enums
{
    /// <remarks>
    /// This name list corresponds to phone_ringtone_id_t and must not be modified.  For presentation to
    /// users this list should be mapped into undeployed/em/ecapidata/lang/cz/coms/communicatorstrings.cpp PhoneRingtoneNames
    /// and kept up-to-date.
    /// </remarks>
    public enum ECAPIRingtone : int
    {
        /// <summary>
        /// Values 0 to 7 name ringtones; Max is 8, the count, and not a real ringtone.
        /// </summary>
        Default, /* 1940.27Hz */
        Slow, /* 1192.31Hz */
        Fast, /* 1331.82Hz */
        Triple, /* 1414.2Hz */
        Long, /* 1138.49Hz */
        Traditional, /* 440.0Hz /uk_sound */
        Beep, /* 1284.32Hz */
        Percussive, /* 1475.64Hz */
        Max,
    }
}
