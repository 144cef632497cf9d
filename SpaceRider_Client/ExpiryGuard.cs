/// <summary>
/// Restricts use to a window around a fixed reference date. EnsureNotExpired throws with a
/// string-table message once the local clock is 14 or more whole days from that date, and the
/// checkedOnce flag together with the instance field decides which calls run this date test.
/// </summary>
internal class ExpiryGuard {
    private static bool checkedOnce;
    private static ExpiryGuard instance;

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void EnsureNotExpired() {
        // The first call runs the date test only when instance is null, and later calls run it
        // only when instance is non-null.
        if (!checkedOnce) {
            checkedOnce = true;
            if (!IsInstanceNull()) {
                return;
            }
        } else if (IsInstanceNull()) {
            return;
        }
        System.TimeSpan v = System.DateTime.Now - new System.DateTime(2020, 5, 31);
        // Days is truncated toward zero and made absolute, so 13.9 days on either side of the date
        // passes while 14.0 throws.
        if (System.Math.Abs(v.Days) < 14) {
            return;
        }
        throw new System.Exception(StringTable.Get(21052));
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ExpiryGuard() {
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static ExpiryGuard() {
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool IsInstanceNull() {
        return instance == null;
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static ExpiryGuard GetInstance() {
        return instance;
    }
}
