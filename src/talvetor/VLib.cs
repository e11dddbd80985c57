/*
 * String helpers: an MD5 hex digest of UTF-8 text, and a conversion of underscore-separated keys
 * into joined title-case words, which Register uses to build control names.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace talvetor
{
    public class VLib
    {
        public class hEmpty { }

        /// <summary>
        /// Produces 32 lowercase hex characters, two for each of the 16 hash bytes.
        /// </summary>
        public static string getMD5(string sData)
        {
            HashAlgorithm oHashBuilder = MD5.Create();

            byte[] aData = oHashBuilder.ComputeHash(Encoding.UTF8.GetBytes(sData));
            StringBuilder oResultData = new StringBuilder();

            for (int iIndex = 0; iIndex < aData.Length; iIndex++)
            {
                oResultData.Append(aData[iIndex].ToString("x2"));
            }

            return oResultData.ToString();
        }

        /// <summary>
        /// For example, "abc_def" becomes "abc def", then "Abc Def", then "AbcDef". The result
        /// follows the current culture, and ToTitleCase leaves all-caps words as they are, so
        /// "ABC_def" gives "ABCDef".
        /// </summary>
        public static string getStudlyCase(string sValue)
        {
            sValue = sValue.Replace("_", " ");
            sValue = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(sValue);

            return sValue.Replace(" ", "");
        }
    }
}
