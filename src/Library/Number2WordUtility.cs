/*
 * Writes an amount in words for printed bills and vouchers, in the Indian grouping of crore, lakh
 * and thousand, with the paise.
 */
using System;

namespace InventoryPlus.Library
{
    public static class Number2WordUtility
    {
        private static readonly string[] Units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static readonly string[] Tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

        public static string AmountToWords(decimal amount)
        {
            // Rounding to two places before splitting keeps paise a whole number from 0 to 99; the
            // sign is dropped, so -5 reads as five rupees.
            amount = Math.Round(Math.Abs(amount), 2);
            long rupees = (long)Math.Truncate(amount);
            // Example: 1234.56 gives rupees 1234 and paise 56.
            int paise = (int)((amount - rupees) * 100);
            string words = "Rupees " + NumberToWords(rupees);
            // Zero paise adds no paise part, while zero rupees still reads "Rupees Zero".
            if (paise > 0)
                words += " and Paise " + NumberToWords(paise);
            return words + " Only";
        }

        /// <summary>
        /// Works recursively by range: each range splits off its largest group and words the
        /// quotient and remainder, e.g. 150000 becomes "One Lakh Fifty Thousand".
        /// </summary>
        private static string NumberToWords(long number)
        {
            if (number < 20)
                return Units[number];
            if (number < 100)
                return Tens[number / 10] + (number % 10 > 0 ? " " + Units[number % 10] : "");
            if (number < 1000)
                return Part(number, 100, "Hundred");
            if (number < 100000)
                return Part(number, 1000, "Thousand");
            if (number < 10000000)
                return Part(number, 100000, "Lakh");
            // Crore is the top group, so a larger quotient recurses, e.g. 1000000000 is "One
            // Hundred Crore".
            return Part(number, 10000000, "Crore");
        }

        private static string Part(long number, long divisor, string name)
        {
            // A zero remainder is left out, so round numbers end without "Zero".
            return NumberToWords(number / divisor) + " " + name + (number % divisor > 0 ? " " + NumberToWords(number % divisor) : "");
        }
    }
}
