using System.Linq;

namespace DradeVo.Classes
{
    public static class ClientUtilities
    {
        /// <summary>
        /// True when the text holds letters and digits only; the empty text passes.
        /// </summary>
        public static bool IsAlphaNumeric(string text) => text.All(char.IsLetterOrDigit);
    }
}
