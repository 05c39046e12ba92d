using System.Text;

namespace cyravik.Services.Common
{
    /// <summary>
    /// Clean-up of the texts the index collector builds field by field.
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Turns every run of white space (spaces, tabs, line breaks) into one space, in place,
        /// and returns the same builder.
        /// </summary>
        public static StringBuilder FilterWhiteSpaces(this StringBuilder sb)
        {
            int write = 0;
            bool lastWasSpace = false;
            for (int read = 0; read < sb.Length; read++)
            {
                char c = sb[read];
                if (char.IsWhiteSpace(c))
                {
                    if (lastWasSpace)
                    {
                        continue;
                    }

                    c = ' ';
                    lastWasSpace = true;
                }
                else
                {
                    lastWasSpace = false;
                }

                sb[write++] = c;
            }

            sb.Length = write;
            return sb;
        }
    }
}
