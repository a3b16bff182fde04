// Stand-in for CSharpVitamins.ShortGuid: a Guid written as 22 URL-safe base64 characters.
using System;

namespace CSharpVitamins
{
    /// <summary>
    /// Unlike the library's ShortGuid, this cannot decode or compare.
    /// </summary>
    public struct ShortGuid
    {
        private readonly string value;

        public ShortGuid(Guid guid)
        {
            value = Convert.ToBase64String(guid.ToByteArray()).Replace('/', '_').Replace('+', '-').Substring(0, 22);
        }

        public static implicit operator ShortGuid(Guid guid)
        {
            return new ShortGuid(guid);
        }

        public override string ToString()
        {
            return value;
        }
    }
}
