/*
 * Opaque handle for a subscription whose equality and hash rest only on a random Guid made at
 * construction, so two tokens are equal only when they are the same token or share that Guid.
 */
using System;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Represents a subscription that can be referenced later.
    /// </summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        /// <summary>
        /// Never changes after construction, which keeps the hash code stable while a token sits in
        /// a dictionary.
        /// </summary>
        private readonly Guid _token;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionToken"/> class.
        /// </summary>
        public SubscriptionToken()
        {
            _token = Guid.NewGuid();
        }

        /// <summary>
        /// Indicates whether the current <see cref="SubscriptionToken"/> is equal to the specified <see cref="SubscriptionToken"/>.
        /// </summary>
        /// <param name="other">A <see cref="SubscriptionToken"/> to compare to this instance.</param>
        /// <returns><see langword="true" /> if the current instance is equal to the other instance; otherwise, <see langword="false" />.</returns>
        public bool Equals(SubscriptionToken other)
        {
            if (other == null)
                return false;
            // The static object.Equals compares the two Guid values by value, not by reference.
            return Equals(_token, other._token);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        /// 	<see langword="true"/> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            // An object that is not a token becomes null through the cast and so compares unequal.
            return Equals(obj as SubscriptionToken);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashing the same Guid that Equals compares keeps equal tokens in the same hash
            // bucket.
            return _token.GetHashCode();
        }
    }
}
