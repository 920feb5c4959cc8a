/*
 * Converts a 1-based column number into spreadsheet column letters, which are used to build cell
 * references.
 */
namespace CuttingLinkLocalizer
{
    public static class alphabet
    {
        /// <summary>
        /// alphabetプロパティ
        /// 数値でAからZ,AA,AB...
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static string ToAlphabet(this int self)
        {
            // Zero and negative numbers give an empty string.
            if (self <= 0)
            {
                return "";
            }

            // For 28, the remainder 2 gives "B" and (28-2)/26 = 1 gives "A", so "AB"; for 52, the
            // remainder 0 becomes 26, "Z", and the rest gives "A", so "AZ".
            var alphabetNum = self % 26;
            alphabetNum = alphabetNum == 0 ? 26 : alphabetNum;
            var alphabetChar = ((char)(alphabetNum + 64)).ToString(); //64を足すとASCIIの「A」から始まりの文字となる
            if (self == alphabetNum)
            {
                return alphabetChar;
            }

            return ((self - alphabetNum) / 26).ToAlphabet() + alphabetChar;
        }
    }
}
