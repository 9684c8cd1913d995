/*
 * Turns notice HTML into plain text. It decodes stacked entities, repairs leftover escapes and
 * non-breaking spaces, turns line-level tags into newlines or bullets, strips other tags and
 * collapses blank lines.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace GameLauncher.Common;

/// <summary>
/// 公告内容多为经过多层 HTML 实体转义的字符串，此处将其预处理为纯文本。
/// </summary>
internal static class HtmlNoticeFormatter
{
    public static string ToPlainText(string html)
    {
        // Null, empty or whitespace-only input yields an empty string, never null.
        if (string.IsNullOrWhiteSpace(html))
            return "";

        string s = html.Trim();
        // Notices may be entity-escaped several times; decode until the text stops changing, at
        // most 5 passes. For example, "&amp;lt;b&amp;gt;" becomes "&lt;b&gt;" and then "<b>".
        for (int pass = 0; pass < 5; pass++)
        {
            string decoded = WebUtility.HtmlDecode(s);
            if (decoded == s)
                break;
            s = decoded;
        }

        // 双重转义场景下数字之间残留的 -gt; / -lt;
        s = Regex.Replace(s, @"(?<=\d)-gt;(?=\d)", ">");
        // The same repair for a leftover less-than sign: "3-lt;5" becomes "3<5".
        s = Regex.Replace(s, @"(?<=\d)-lt;(?=\d)", "<");

        s = Regex.Replace(s, @"&nbsp;|&#160;|&#xA0;|&#xa0;", " ", RegexOptions.IgnoreCase);
        // Decoding turns &nbsp; into U+00A0, so that character is replaced too, as is any entity
        // that survived the decode passes.
        s = Regex.Replace(s, "\u00A0", " ");

        s = Regex.Replace(s, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"</\s*p\s*>", "\n", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"<\s*p\s*>", "", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"</\s*div\s*>", "\n", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"<\s*div[^>]*>", "", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"</\s*li\s*>", "\n", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"<\s*li[^>]*>", "• ", RegexOptions.IgnoreCase);

        for (int i = 0; i < 8 && Regex.IsMatch(s, @"<[^>]+>"); i++)
            s = Regex.Replace(s, @"<[^>]+>", "");

        s = Regex.Replace(s, @"[ \t]+\n", "\n");
        // Collapses runs of newlines, so "</p>" followed by a source line break gives one newline
        // and the output has no blank lines.
        s = Regex.Replace(s, @"\n{2,}", "\n");

        return s.Trim();
    }
}
