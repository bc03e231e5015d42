namespace AlnoVik.Extensions
{
    /// <summary>
    /// Implemented by pages and view models whose taps must not start a second navigation
    /// while the first one runs.
    /// </summary>
    public interface ITapLockMixin
    {
        TapLockMixinVars TapLockMixinVars { get; set; }
    }

    public struct TapLockMixinVars
    {
        public bool Locked;
    }

    public static class TapLockMixinExtensions
    {
        /// <summary>
        /// Takes the lock; false while it is already taken.
        /// </summary>
        public static bool AcquireTapLock(this ITapLockMixin mixin)
        {
            if (mixin.TapLockMixinVars.Locked)
                return false;
            mixin.TapLockMixinVars = new TapLockMixinVars { Locked = true };
            return true;
        }

        public static void ReleaseTapLock(this ITapLockMixin mixin)
        {
            mixin.TapLockMixinVars = new TapLockMixinVars { Locked = false };
        }
    }
}
