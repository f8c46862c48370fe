// Replacement for the Persian text helper (System.Collections.Fa, faConvert): joins Arabic-script
// letters into their contextual presentation forms and orders each line right to left, so a UI
// that can't shape Arabic script shows it. Other characters (digits, Latin) keep their order.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Collections
{
    public static class Fa
    {
        // letter -> isolated, final, initial, medial (initial/medial 0 for letters that don't join forward)
        static readonly Dictionary<char, int[]> forms = new Dictionary<char, int[]>
        {
            ['\u0621'] = new[] { 0xFE80, 0xFE80, 0, 0 }, ['\u0622'] = new[] { 0xFE81, 0xFE82, 0, 0 },
            ['\u0623'] = new[] { 0xFE83, 0xFE84, 0, 0 }, ['\u0624'] = new[] { 0xFE85, 0xFE86, 0, 0 },
            ['\u0625'] = new[] { 0xFE87, 0xFE88, 0, 0 }, ['\u0626'] = new[] { 0xFE89, 0xFE8A, 0xFE8B, 0xFE8C },
            ['\u0627'] = new[] { 0xFE8D, 0xFE8E, 0, 0 }, ['\u0628'] = new[] { 0xFE8F, 0xFE90, 0xFE91, 0xFE92 },
            ['\u0629'] = new[] { 0xFE93, 0xFE94, 0, 0 }, ['\u062A'] = new[] { 0xFE95, 0xFE96, 0xFE97, 0xFE98 },
            ['\u062B'] = new[] { 0xFE99, 0xFE9A, 0xFE9B, 0xFE9C }, ['\u062C'] = new[] { 0xFE9D, 0xFE9E, 0xFE9F, 0xFEA0 },
            ['\u062D'] = new[] { 0xFEA1, 0xFEA2, 0xFEA3, 0xFEA4 }, ['\u062E'] = new[] { 0xFEA5, 0xFEA6, 0xFEA7, 0xFEA8 },
            ['\u062F'] = new[] { 0xFEA9, 0xFEAA, 0, 0 }, ['\u0630'] = new[] { 0xFEAB, 0xFEAC, 0, 0 },
            ['\u0631'] = new[] { 0xFEAD, 0xFEAE, 0, 0 }, ['\u0632'] = new[] { 0xFEAF, 0xFEB0, 0, 0 },
            ['\u0633'] = new[] { 0xFEB1, 0xFEB2, 0xFEB3, 0xFEB4 }, ['\u0634'] = new[] { 0xFEB5, 0xFEB6, 0xFEB7, 0xFEB8 },
            ['\u0635'] = new[] { 0xFEB9, 0xFEBA, 0xFEBB, 0xFEBC }, ['\u0636'] = new[] { 0xFEBD, 0xFEBE, 0xFEBF, 0xFEC0 },
            ['\u0637'] = new[] { 0xFEC1, 0xFEC2, 0xFEC3, 0xFEC4 }, ['\u0638'] = new[] { 0xFEC5, 0xFEC6, 0xFEC7, 0xFEC8 },
            ['\u0639'] = new[] { 0xFEC9, 0xFECA, 0xFECB, 0xFECC }, ['\u063A'] = new[] { 0xFECD, 0xFECE, 0xFECF, 0xFED0 },
            ['\u0641'] = new[] { 0xFED1, 0xFED2, 0xFED3, 0xFED4 }, ['\u0642'] = new[] { 0xFED5, 0xFED6, 0xFED7, 0xFED8 },
            ['\u0643'] = new[] { 0xFED9, 0xFEDA, 0xFEDB, 0xFEDC }, ['\u0644'] = new[] { 0xFEDD, 0xFEDE, 0xFEDF, 0xFEE0 },
            ['\u0645'] = new[] { 0xFEE1, 0xFEE2, 0xFEE3, 0xFEE4 }, ['\u0646'] = new[] { 0xFEE5, 0xFEE6, 0xFEE7, 0xFEE8 },
            ['\u0647'] = new[] { 0xFEE9, 0xFEEA, 0xFEEB, 0xFEEC }, ['\u0648'] = new[] { 0xFEED, 0xFEEE, 0, 0 },
            ['\u0649'] = new[] { 0xFEEF, 0xFEF0, 0, 0 }, ['\u064A'] = new[] { 0xFEF1, 0xFEF2, 0xFEF3, 0xFEF4 },
            ['\u067E'] = new[] { 0xFB56, 0xFB57, 0xFB58, 0xFB59 }, ['\u0686'] = new[] { 0xFB7A, 0xFB7B, 0xFB7C, 0xFB7D },
            ['\u0698'] = new[] { 0xFB8A, 0xFB8B, 0, 0 }, ['\u06A9'] = new[] { 0xFB8E, 0xFB8F, 0xFB90, 0xFB91 },
            ['\u06AF'] = new[] { 0xFB92, 0xFB93, 0xFB94, 0xFB95 }, ['\u06CC'] = new[] { 0xFBFC, 0xFBFD, 0xFBFE, 0xFBFF },
        };
        // lam + alef forms: alef variant -> isolated, final
        static readonly Dictionary<char, int[]> lamAlef = new Dictionary<char, int[]>
        {
            ['\u0622'] = new[] { 0xFEF5, 0xFEF6 }, ['\u0623'] = new[] { 0xFEF7, 0xFEF8 },
            ['\u0625'] = new[] { 0xFEF9, 0xFEFA }, ['\u0627'] = new[] { 0xFEFB, 0xFEFC },
        };

        static bool Joins(char c) => forms.ContainsKey(c);
        static bool JoinsForward(char c) => forms.TryGetValue(c, out var f) && f[2] != 0;
        static bool Harakat(char c) => c >= '\u064B' && c <= '\u0652';

        static string Shape(string line)
        {
            var letters = line.Where(c => !Harakat(c)).ToArray();
            var sb = new StringBuilder();
            for (int i = 0; i < letters.Length; i++)
            {
                char c = letters[i];
                if (!Joins(c)) { sb.Append(c); continue; }
                char prev = i > 0 ? letters[i - 1] : '\0', next = i + 1 < letters.Length ? letters[i + 1] : '\0';
                bool fromPrev = JoinsForward(prev);
                if (c == '\u0644' && lamAlef.TryGetValue(next, out var la))
                {
                    sb.Append((char)(fromPrev ? la[1] : la[0]));
                    i++;
                    continue;
                }
                bool toNext = JoinsForward(c) && Joins(next);
                var f = forms[c];
                sb.Append((char)(fromPrev && toNext ? f[3] : fromPrev ? f[1] : toNext ? f[2] : f[0]));
            }
            return sb.ToString();
        }


        /// <summary>Reverses the line for right-to-left display, keeping runs of digits and Latin letters in reading order.</summary>
        static string Order(string shaped)
        {
            var rev = shaped.Reverse().ToArray();
            var sb = new StringBuilder();
            for (int i = 0; i < rev.Length;)
            {
                if (char.IsLetterOrDigit(rev[i]) && rev[i] < 128)
                {
                    int j = i;
                    while (j < rev.Length && (rev[j] < 128 && (char.IsLetterOrDigit(rev[j]) || rev[j] == '.' && j + 1 < rev.Length && char.IsDigit(rev[j + 1])))) j++;
                    for (int k = j - 1; k >= i; k--) sb.Append(rev[k]);
                    i = j;
                }
                else { sb.Append(rev[i]); i++; }
            }
            return sb.ToString();
        }

        public static string faConvert(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return string.Join("\n", text.Split('\n').Select(l => Order(Shape(l))));
        }
    }
}
