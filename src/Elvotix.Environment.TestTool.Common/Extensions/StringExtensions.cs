using System;
using System.Collections.Generic;
using System.Linq;

namespace Elvotix.Environment.TestTool.Common.Extensions
{
    public static class StringExtensions
    {
        private static readonly string[] LineSeparators = { "\r\n", "\r", "\n" };

        /// <summary>
        /// Splits the text into lines; blank lines are left out when <paramref name="removeEmptyLines"/> is set.
        /// </summary>
        public static IEnumerable<string> Lines(this string text, bool removeEmptyLines = false)
        {
            var lines = (text ?? string.Empty).Split(LineSeparators, StringSplitOptions.None);
            return removeEmptyLines ? lines.Where(line => !string.IsNullOrWhiteSpace(line)) : lines;
        }
    }
}
