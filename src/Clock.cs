/*
 * Implements IClock by reading the system's current UTC time afresh on each access.
 */
using System;

namespace Evritro.IdentityModel
{
    public class Clock : IClock
    {
        public DateTimeOffset UtcNow
        {
            get { return DateTimeOffset.UtcNow; }
        }
    }
}
