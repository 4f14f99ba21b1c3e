/*
 * Converts between HTML mail bodies and plain or paragraph-formatted text with regexes and string
 * replacement rather than a parser. Attachments travel inside an HTML comment between the two
 * marker constants and are cut off by SplitAttachments before text conversion. Html2PlainTextQuick
 * turns paragraph ends and breaks into newlines, strips tags and decodes _entities;
 * TextToFormatedText goes the other way, escaping or keeping markup and wrapping each line in <p>.
 * Html2TextQuick and HtmlBody2FormatedText work on the content between the body tags found by
 * findBody.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Common.CoreStandard.Tools
{
    public static class HtmlContent
    {
        private static readonly Regex _bodyOpen = new Regex(@"<\s*body[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex _bodyClose = new Regex(@"<\s*/\s*body\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex _findTags = new Regex(@"<[^>]*>");

        /// <summary>
        /// Used in both directions: decoding maps each entity back to its character, encoding maps
        /// characters to entities, and a tab stands for the whole HtmlTab sequence.
        /// </summary>
        private static readonly Dictionary<char, string> _entities = new Dictionary<char,string>()
        {
            {'&', "&amp;"}, {'\'', "&#39;"}, {'>', "&gt;"}, {'<', "&lt;"}, 
            {'"', "&quot;"}, {'\t', HtmlTab}
        };

        /// <summary>
        /// HTML &amp;nbsp;
        /// </summary>
        public const string HtmlSpace = "&nbsp;";
        /// <summary>
        /// Tab replaser in HTML body
        /// </summary>
        public const string HtmlTab = "&nbsp; &nbsp; ";

        private const string _attachmentsStart = "<!--Attachments_Start\r\n";
        private const string _attachmentsEnd = "\r\nAttachments_End-->";

        public static string ToText(string html)
        {
            string text = Html2PlainTextQuick(html);
            // Html2TextQuick only tests whether anything but tags and whitespace remains; if not,
            // the plain text is returned without the replacements below.
            if (string.IsNullOrWhiteSpace(Html2TextQuick(html)))
                return text; // если только теги, то передернули
            // остались лишь пробелы для отбивки абзацей
            return text.Replace(HtmlSpace, " ").Replace(HtmlTab, "").Replace("&quot;", "\"");
        }

        /// <summary>
        /// Конвертировать HTML текст в простой текст
        /// </summary>
        public static string Html2PlainTextQuick(string html)
        {
            // Attachments are dropped first; every \r\n and lone \r then become \r\n, while a lone
            // \n is left as it is.
            string text = RemoveAttachments(html)
                .Replace("\r\n", "\r").Replace("\r", "\r\n");
            text = Regex.Replace(text, @"((</p>)|(<br[^>]*>))", "\r\n", RegexOptions.IgnoreCase);
            text = _findTags.Replace(text, string.Empty); 
            // Entities are decoded before &nbsp; is replaced, so a full HtmlTab sequence turns
            // into a tab rather than into spaces.
            foreach (KeyValuePair<char, string> e in _entities)
                text = text.Replace(e.Value, e.Key.ToString());
            // неразрывные пробелы рассылают в пробелы
            text = text.Replace(HtmlSpace, " ");
            return text;
        }

        /// <param name="html">HTML текст</param>
        /// <returns>HTML без вложений</returns>
        public static string RemoveAttachments(string html)
        {
            string r, a;
            SplitAttachments(html, out r, out a);
            return r;
        }

        /// <summary>Делит текст HTML на html и вложения</summary>
        /// <param name="html">исходный текст для деления</param>
        /// <param name="attachments">вложений в письме или пустая строка если вложений нет</param>
        public static void SplitAttachments(string packedHtml, out string html, out string attachments)
        {
            SplitAttachments(packedHtml, out html, out attachments, false);
        }

        /// <summary>
        /// The end marker is searched for only after the start marker; if either is missing,
        /// everything is html and attachments is empty. Text after the end marker lands in neither
        /// output, and null input throws on IndexOf.
        /// </summary>
        internal static void SplitAttachments(string packedHtml, out string html, out string attachments, bool cutAttacmentComment)
        {
            int aStart = packedHtml.IndexOf(_attachmentsStart, System.StringComparison.Ordinal);
            int aEnd = aStart == -1 ? -1 : packedHtml.IndexOf(_attachmentsEnd, aStart, System.StringComparison.Ordinal);

            if (aStart != -1 && aEnd != -1)
            {
                html = packedHtml.Substring(0, aStart);

                int startAttachment, attachmentLength;
                // Example: "X", the start marker (23 chars), "A", then the end marker (20 chars)
                // give aStart 1 and aEnd 25; cutting returns "A", otherwise the 44 characters from
                // aStart including both markers.
                if (cutAttacmentComment)
                {
                    startAttachment = aStart + _attachmentsStart.Length;
                    attachmentLength = (aEnd) - startAttachment;
                }
                else
                {
                    startAttachment = aStart;
                    attachmentLength = (aEnd) - startAttachment + _attachmentsEnd.Length;
                }
                attachments = packedHtml.Substring(startAttachment, attachmentLength);
            }
            else
            {
                html = packedHtml;
                attachments = string.Empty;
            }
        }

        /// <summary>
        /// Возвращает предварительный просмотр тела письма, используется когда письмо нужно отобразить
        /// в списке. Но не отображается в форме создания или при отображения письма
        /// </summary>
        /// <param name="html"></param>
        public static string Html2TextQuick(string html)
        {
            if (string.IsNullOrWhiteSpace(html)) return string.Empty;
            string text = HtmlBody2FormatedText(html, false);
            // Tags are stripped after the body is extracted, then HtmlTab and HtmlSpace are each
            // passed to Text.Replace with a single space; leading newlines, tabs and spaces are
            // trimmed, then Trim removes the rest.
            string strippedText = Text.Replace(Text.Replace(_findTags.Replace(text, string.Empty), HtmlTab, " ", true), HtmlSpace, " ", true);
            return strippedText.TrimStart(new[] { '\r', '\n', '\t', ' ' }).Trim();
        }

        /// <summary>/// Возвращает тело письма для редактирования/// </summary>
        public static string HtmlBody2FormatedText(string html, bool keepTags)
        {
            string text;
            int bodyOpenStart, bodyOpenEnd, bodyCloseStart, bodyCloseEnd;
            // When both body tags are found keepTags is ignored and the inner HTML is returned
            // raw; if the close tag lies before the end of the open tag the result is empty.
            if (findBody(html, out bodyOpenStart, out bodyOpenEnd, out bodyCloseStart, out bodyCloseEnd))
                text = bodyCloseStart - bodyOpenEnd > 0 ? html.Substring(bodyOpenEnd, bodyCloseStart - bodyOpenEnd) : "";
            else
                text = TextToFormatedText(html, keepTags);
            return text;
        }

        public static string TextToFormatedText(string text, bool keepTags)
        {
            string formatedText = text;
            // keepTags keeps the markup and only converts spaces via SpaceToNbsp; otherwise every
            // character in _entities, tab included, is escaped.
            if (keepTags)
                formatedText = SpaceToNbsp(formatedText);
            // Escaping runs before the double-space replacement, so the & of an added &nbsp; is
            // not escaped again; "a   b" (three spaces) ends as "a &nbsp; b".
            if (!keepTags)
                foreach (KeyValuePair<char, string> e in _entities)
                    formatedText = formatedText.Replace(e.Key.ToString(), e.Value);

            //формат для html
            if (!keepTags) formatedText = formatedText.Replace("  ", " &nbsp;");
            string[] lines = Text.SplitToLines(formatedText, true);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // An empty line gets &nbsp; so its paragraph is not empty.
                if (line == string.Empty) line = HtmlSpace;
                lines[i] = "<p>" + line + "</p>\r\n";
            }
            return string.Concat(lines);
        }

        /// <summary>
        /// Определяет положение тега body в HTML тексте.
        /// Если тега не обнаружено, то все позиции устанавливаются в 0;
        /// </summary>
        private static bool findBody(string html, out int openStart, out int openEnd,
                                                  out int closeStart, out int closeEnd)
        {
            // The two tags are matched independently, so the close tag may lie before the open
            // one; HtmlBody2FormatedText then returns empty.
            Match openMatch = _bodyOpen.Match(html);
            Match closeMatch = _bodyClose.Match(html);
            if (openMatch.Success && closeMatch.Success)
            {
                openStart = openMatch.Index;
                openEnd = openStart + openMatch.Length;
                closeStart = closeMatch.Index;
                closeEnd = closeStart + closeMatch.Length;
                return true;
            }
            openStart = openEnd = closeStart = closeEnd = 0;
            return false;
        }

        /// <summary>/// Для HTML текста: пробелы превращаются в неразрывные пробелы
        /// (не учитываются пробелы внутри тегов)/// </summary>
        public static string SpaceToNbsp(string text)
        {
            List<char> chars = new List<char>(text.Length * 3 / 2);
            bool inTag = false;
            int wordLength = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '<':
                        inTag = true;
                        wordLength = 0;
                        break;
                    case '>':
                        inTag = false;
                        break;
                    // Outside tags a space becomes &nbsp; when the next character is also a space
                    // or the last emitted one is '>', '\r' or '\n'; "a  b" gives "a&nbsp; b",
                    // since the second space follows ';'.
                    case ' ':
                        if (!inTag)
                        {
                            if ((i + 1 < text.Length && text[i + 1] == ' ')
                                || (chars.Count > 0 && ">\r\n".Contains(chars[chars.Count - 1].ToString())))
                            {
                                chars.AddRange(HtmlSpace.ToCharArray());
                                continue;
                            }
                            chars.Add(' ');
                            continue;
                        }
                        break;
                    case '\t':
                        if (!inTag)
                        {
                            chars.AddRange(HtmlTab.ToCharArray());
                            continue;
                        }
                        break;
                }

                // Inside a tag wordLength counts characters, the '<' and spaces included, since
                // the last backslash, slash, '=', quote or apostrophe; beyond 20 the '<' is
                // treated as plain text and space conversion resumes.
                if (inTag)
                    if ("\\/=\"'".IndexOf(c) == -1)
                        ++wordLength;
                    else if (inTag)
                        wordLength = 0;

                if (inTag && wordLength > 20)
                    inTag = false;

                chars.Add(c);
            }

            return new string(chars.ToArray());
        }
    }
}
