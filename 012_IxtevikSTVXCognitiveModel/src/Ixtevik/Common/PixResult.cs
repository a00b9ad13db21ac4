/*
 * Carries an integer status code and an optional message; a code of zero means success, and
 * equality and hashing look at the code alone.
 */
namespace Ixtevik.Common
{
    public struct PixResult
    {

        internal PixResult(int code, string message = null)
        {
            this.m_code = code;
            this.m_message = message;
        }

        private int m_code;
        private string m_message;

        /// <summary>
        /// Any nonzero code, negative included, is a failure; a default-constructed value has code
        /// 0 and so counts as success.
        /// </summary>
        public bool IsSucess
        {
            get { return Code == 0; }
        }

        public int Code
        {
            get { return m_code; }
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }

            if (!(other is PixResult))
            {
                return false;
            }

            // Messages are not compared, so results with equal codes but different text are equal.
            return ((PixResult)other).Code == Code;
        }

        public override int GetHashCode()
        {
            return m_code;
        }

        public override string ToString()
        {
            // Null when no message was given.
            return m_message;
        }

        public static bool operator ==(PixResult a, PixResult b)
        {
            return a.Code == b.Code;
        }

        public static bool operator !=(PixResult a, PixResult b)
        {
            return !(a == b);
        }
    }
}
