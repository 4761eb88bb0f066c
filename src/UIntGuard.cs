/// <summary>
/// Keeps a checksum beside the value; reads rebuild the value from the checksum when the two
/// disagree.
/// </summary>
public struct UIntGuard {
    const uint key = 840823;

    private uint _cached_data;
    private uint _cached_checksum;

    /// <summary>
    ///  The variable that we're protecting.  Client code can get and set its value with no 
    /// problems.  It's only a problem if the _cached_data or _cached_checksum fields are changed
    /// through some other means, for example via memory modifying tools.
    /// </summary>
    public uint Value {
        get {
            if (!IsValid()) {
                _cached_data = (_cached_checksum >> 2) - key;
            }
            return _cached_data;
        }
        set {
           
            _cached_data = value;
            // Example: 10 gives (10 + 840823) << 2 = 3363332.
            _cached_checksum = (_cached_data + key) << 2;
        }
    }

    public bool IsValid() {
        // Both fields zero means a default struct; it counts as valid and gets zero's checksum.
        if (_cached_data == 0 && _cached_checksum == 0) {
            Value = 0;
            return true;
        }
        return ((_cached_data + key) << 2) == _cached_checksum;
    }
}
