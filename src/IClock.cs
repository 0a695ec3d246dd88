using System;

namespace Evritro.IdentityModel
{
    /// <summary>
    /// Source of the current time, so time-dependent code can be given another clock.
    /// </summary>
    public interface IClock
    {
        DateTimeOffset UtcNow { get; }
    }
}
