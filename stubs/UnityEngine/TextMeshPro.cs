// Stand-in for TextMeshPro (not its code): text with rich-text tags, counted as TextMeshPro counts it.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_PageInfo
    {
        public int lastCharacterIndex;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int pageCount = 1;
        public TMP_PageInfo[] pageInfo = { new TMP_PageInfo() };
    }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        // A rich-text tag: <b>, </b>, <size=..>, <color=..>, <mark=..>, <br> ...
        static readonly Regex Tag = new Regex(@"<[^<>]+>");
        public string text = "";
        public int maxVisibleCharacters = 99999;
        public int pageToDisplay = 1;

        public void ForceMeshUpdate() { }

        // Recomputed from the current text: tags left out, <br> one character; one page, whose info a
        // text with no characters leaves at its zero value, as TextMeshPro does.
        public TMP_TextInfo textInfo
        {
            get
            {
                int count = Tag.Replace(text ?? "", m => m.Value == "<br>" ? "\n" : "").Length;
                var info = new TMP_TextInfo { characterCount = count };
                if (count > 0) info.pageInfo[0].lastCharacterIndex = count - 1;
                return info;
            }
        }

        // The text as far as it is shown: its tags kept, its characters up to maxVisibleCharacters.
        public string Visible()
        {
            var sb = new StringBuilder();
            int shown = 0, i = 0;
            string s = text ?? "";
            while (i < s.Length)
            {
                Match m = Tag.Match(s, i);
                if (m.Success && m.Index == i)
                {
                    if (m.Value == "<br>") { if (shown++ >= maxVisibleCharacters) break; }
                    sb.Append(m.Value);
                    i += m.Length;
                    continue;
                }
                if (shown++ >= maxVisibleCharacters) break;
                sb.Append(s[i++]);
            }
            return sb.ToString();
        }

        public override string Describe() => $"text=\"{text}\" visible={maxVisibleCharacters}{(enabled ? "" : " off")}";
    }
}
