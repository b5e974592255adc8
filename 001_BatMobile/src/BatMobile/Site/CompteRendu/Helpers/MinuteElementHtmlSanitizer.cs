/*
 * Rewrites minute element HTML into a flatter, regular form. Lines become top-level divs and blank
 * lines become br. Italic, underline and bold styles become i, u and b tags. Spans nested directly
 * inside spans are split into sibling spans. SanitizeHtmlContent parses the string with
 * HtmlAgilityPack and runs the passes in a fixed order on one document node, and each pass works
 * on the tree or inner HTML left by the one before. Most passes iterate a pre-order snapshot list
 * from GetAllChildrenNodes, so they can restructure the tree while looping. GetStringContent
 * extracts plain text instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BatMobile.Site.CompteRendu.Elements;
using HtmlAgilityPack;

namespace BatMobile.Site.CompteRendu.Helpers
{
    public static class MinuteElementHtmlSanitizer
    {
        private const string _styleFlag = "style";
        private const string _spanFlag = "span";
        private const string _colorFlag = "color";

        private static void FormatInlineStyle(HtmlNode node)
        {
            // The list is walked backwards so descendants are handled before their ancestors. An
            // ancestor's InnerHtml rewrite replaces its descendant nodes, so handling the ancestor
            // first would leave the later list entries detached from the document.
            foreach (var child in Enumerable.Reverse(GetAllChildrenNodes(node)))
            {
                string nodeStyle = child.Attributes[_styleFlag]?.Value;
                if (!string.IsNullOrEmpty(nodeStyle))
                {
                    FormatInlineStyle(ref nodeStyle);
                    FormatTextDecorationStyle(child, ref nodeStyle);

                    // The value written back can be empty when every declaration was turned into
                    // tags or moved to an inner span. RemoveUselessStyleAttributes later drops
                    // such empty style attributes.
                    child.Attributes[_styleFlag].Value = nodeStyle;
                }
            }
        }

        /// <summary>
        /// Flattens spans that directly contain spans. Example: a red span holding "a", a plain
        /// span "b" and "c". The first pass wraps "c" in a red span placed after the outer span,
        /// and puts span "b" back inside it. The rerun moves "b" out, and "b" inherits red. The
        /// result is three sibling red spans a, b, c.
        /// </summary>
        private static void SeperateNestedSpans(HtmlNode node)
        {
            bool nestedSpanFound = false;
            foreach (var child in GetAllChildrenNodes(node))
            {
                if (child.Name == _spanFlag)
                {
                    var nestedSpanNode = child.ChildNodes.FirstOrDefault(subChild => subChild.Name == _spanFlag);
                    if (nestedSpanNode != null)
                    {
                        int nestedSpanIndex = child.ChildNodes.IndexOf(nestedSpanNode);
                        // Everything from the first nested span to the end is detached, then
                        // reinserted after the parent span in reverse. Repeated InsertAfter on the
                        // same anchor then restores the original order.
                        var nodesToMove = child.ChildNodes.Skip(nestedSpanIndex).ToList();

                        foreach (var nodeToMove in nodesToMove)
                        {
                            child.RemoveChild(nodeToMove);
                        }

                        nodesToMove.Reverse();
                        foreach (var nodeToMove in nodesToMove)
                        {
                            if (nodeToMove.Name == _spanFlag)
                            {
                                string parentStyle = child.Attributes[_styleFlag]?.Value;
                                string nodeStyle = nodeToMove.Attributes[_styleFlag]?.Value;

                                if (nodeStyle == null && parentStyle != null)
                                {
                                    nodeToMove.Attributes.Add(_styleFlag, child.Attributes[_styleFlag].Value);
                                }
                                else if (nodeStyle != null && parentStyle != null)
                                {
                                    // When both spans have a style, only color and
                                    // background-color survive, with the nested span's values
                                    // winning over the parent's.
                                    nodeToMove.Attributes[_styleFlag].Value = GetInlineStyleForConflict(GetStyleProperties(nodeStyle), GetStyleProperties(parentStyle));
                                }

                                child.ParentNode.InsertAfter(nodeToMove, child);
                            }
                            else
                            {
                                HtmlNode wrapperSpanNode = HtmlNode.CreateNode("<span></span>");
                                string wrapperStyle = child.Attributes[_styleFlag]?.Value;
                                if (wrapperStyle != null)
                                {
                                    wrapperSpanNode.Attributes.Add(_styleFlag, wrapperStyle);
                                }
                                wrapperSpanNode.AppendChild(nodeToMove);
                                child.ParentNode.InsertAfter(wrapperSpanNode, child);

                                // A non-span node ends this pass early. The nodes before it in
                                // original order are put back into the parent, and the set flag
                                // forces a full rerun on the changed tree. Reruns stop once a pass
                                // moves no non-span node.
                                nestedSpanFound = true;
                                foreach (var remainingNode in nodesToMove.Skip(nodesToMove.IndexOf(nodeToMove) + 1).Reverse())
                                {
                                    child.AppendChild(remainingNode);
                                }
                                break;
                            }
                        }
                    }
                }
            }

            if (nestedSpanFound)
            {
                SeperateNestedSpans(node);
            }
        }

        /// <summary>
        /// Builds a style holding only color and background-color, each taken from priorityStyle
        /// when present, else from otherStyle. Example: priority "color: red" and other "color:
        /// blue; background-color: yellow" give "color: red; background-color: yellow;". If neither
        /// has either property, the result is empty.
        /// </summary>
        private static string GetInlineStyleForConflict(Dictionary<string, string> priorityStyle, Dictionary<string, string> otherStyle)
        {
            string resultStyle = string.Empty;
            if (priorityStyle.TryGetValue(_colorFlag, out var colorPriority))
            {
                resultStyle += "color: " + colorPriority + ";";
            }
            else if (otherStyle.TryGetValue(_colorFlag, out var colorOther))
            {
                resultStyle += "color: " + colorOther + ";";
            }

            if (priorityStyle.TryGetValue("background-color", out var backgroundColorPriority))
            {
                resultStyle += resultStyle == string.Empty ? string.Empty : " ";
                resultStyle += "background-color: " + backgroundColorPriority + ";";
            }
            else if (otherStyle.TryGetValue("background-color", out var backgroundColorOther))
            {
                resultStyle += resultStyle == string.Empty ? string.Empty : " ";
                resultStyle += "background-color: " + backgroundColorOther + ";";
            }
            
            return resultStyle;
        }

        private static Dictionary<string, string> GetStyleProperties(string inlineStyle)
        {
            var style = new Dictionary<string, string>();

            // Empty tokens from doubled or trailing semicolons are dropped.
            var tokens = inlineStyle.Split(';').Where(item => !string.IsNullOrEmpty(item)).ToList();
            foreach (var token in tokens)
            {
                var mapping = token.Split(':');
                // A declaration whose value contains a colon splits into more than two parts and
                // is skipped. A property name given twice makes Dictionary.Add throw
                // ArgumentException.
                if (mapping.Length == 2)
                {
                    style.Add(mapping[0].Trim(), mapping[1].Trim());
                }
            }

            return style;
        }

        /// <summary>
        /// Must run before FormatInlineStyle, so the style created here, which has no trailing
        /// semicolon, gets normalized. The element keeps its other attributes after being renamed
        /// to span.
        /// </summary>
        private static void FormatFontTags(HtmlNode node)
        {
            foreach (var child in GetAllChildrenNodes(node))
            {
                if (child.Name == "font")
                {
                    child.Name = _spanFlag;

                    string colorValue = child.Attributes[_colorFlag]?.Value;
                    if (!string.IsNullOrEmpty(colorValue))
                    {
                        child.Attributes.Add(_styleFlag, "color: " + colorValue);
                        child.Attributes.Remove(_colorFlag);
                    }
                }
            }
        }

        /// <summary>
        /// Ensures a trailing semicolon and a space after each inner semicolon, without touching
        /// colons. Example: "color:red;font-weight:bold" becomes "color:red; font-weight:bold;".
        /// </summary>
        private static void FormatInlineStyle(ref string nodeStyle)
        {
            if (!nodeStyle.EndsWith(";"))
            {
                nodeStyle += ";";
            }

            for (int i = 0; i < nodeStyle.Length; i++)
            {
                // Length is re-read each iteration after an insert, and the next index lands on
                // the inserted space, so no second space is added.
                if (nodeStyle[i] == ';' && i < nodeStyle.Length - 1 && nodeStyle[i + 1] != ' ')
                {
                    nodeStyle = nodeStyle.Insert(i + 1, " ");
                }
            }
        }

        /// <summary>
        /// The three wraps nest as b around u around i.
        /// </summary>
        private static void FormatTextDecorationStyle(HtmlNode node, ref string nodeStyle)
        {
            // The non-short-circuit | runs both removals, so both variants are stripped even when
            // the first one matched.
            if (RemoveInlineStyle(ref nodeStyle, "font-style: italic;") | RemoveInlineStyle(ref nodeStyle, "font-style: oblique;"))
            {
                node.InnerHtml = "<i>" + node.InnerHtml + "</i>";
            }

            if (RemoveInlineStyle(ref nodeStyle, "text-decoration: underline;") | RemoveInlineStyle(ref nodeStyle, "text-decoration-line: underline;"))
            {
                node.InnerHtml = "<u>" + node.InnerHtml + "</u>";
            }

            if (RemoveInlineStyle(ref nodeStyle, "font-weight: bold;"))
            {
                node.InnerHtml = "<b>" + node.InnerHtml + "</b>";
            }

            // Leftover style on a non-span element moves to a new inner span and is cleared from
            // the element, so SeperateNestedSpans sees it as a span.
            if (node.Name != _spanFlag && !string.IsNullOrWhiteSpace(nodeStyle))
            {
                node.InnerHtml = "<span style=\"" + nodeStyle + "\">" + node.InnerHtml + "</span>";
                nodeStyle = string.Empty;
            }
        }

        /// <summary>
        /// Tries both the spaced form and the form with all spaces removed, because
        /// FormatInlineStyle adds no space after colons. Example: "font-weight:bold;" matches
        /// "font-weight: bold;". Matching relies on the trailing semicolon that FormatInlineStyle
        /// guarantees.
        /// </summary>
        private static bool RemoveInlineStyle(ref string nodeStyle, string styleToRemove)
        {
            bool hasChanged = false;

            if (nodeStyle.Contains(styleToRemove))
            {
                nodeStyle = nodeStyle.Replace(styleToRemove, string.Empty);
                hasChanged = true;
            }

            string styleWithoutSpaces = styleToRemove.Replace(" ", string.Empty);
            if (styleWithoutSpaces != styleToRemove && nodeStyle.Contains(styleWithoutSpaces))
            {
                nodeStyle = nodeStyle.Replace(styleWithoutSpaces, string.Empty);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Returns a snapshot list in pre-order, so callers can change the tree while iterating. It
        /// includes the start node unless that node is the document or text.
        /// </summary>
        private static List<HtmlNode> GetAllChildrenNodes(HtmlNode node)
        {
            var resultList = new List<HtmlNode>();
            GetChildrenNodes(node, resultList);

            return resultList;
        }

        private static void GetChildrenNodes(HtmlNode node, List<HtmlNode> output)
        {
            // Text and document nodes are left out, but their children are still visited.
            if (node.Name != "#text" && node.Name != "#document")
            {
                output.Add(node);
            }

            if (node.ChildNodes != null)
            {
                foreach (var childNode in node.ChildNodes)
                {
                    GetChildrenNodes(childNode, output);
                }
            }
        }

        /// <summary>
        /// If the first div found has nodes before it, those nodes are moved into a new leading
        /// div. If the first child is already a div, nothing changes. If there is no div, the whole
        /// content is wrapped in one. Example: "a&lt;b&gt;x&lt;/b&gt;&lt;div&gt;y&lt;/div&gt;"
        /// becomes "&lt;div&gt;a&lt;b&gt;x&lt;/b&gt;&lt;/div&gt;&lt;div&gt;y&lt;/div&gt;".
        /// </summary>
        private static void SetDivContainers(HtmlNode node)
        {
            HtmlNode divNode = node.ChildNodes.FindFirst("div");
            if (divNode != null)
            {
                int divIndex = node.ChildNodes.GetNodeIndex(divNode);

                if (divIndex > 0)
                {
                    var divToInsert = new HtmlNode(HtmlNodeType.Element, node.OwnerDocument, 0) { Name = "div" };
                    var nodesToMove = node.ChildNodes.Take(divIndex).ToList();
                    foreach (var nodeToMove in nodesToMove)
                    {
                        divToInsert.AppendChild(nodeToMove);
                        node.RemoveChild(nodeToMove);
                    }

                    node.PrependChild(divToInsert);
                }
            }
            else
            {
                node.InnerHtml = "<div>" + node.InnerHtml + "</div>";
            }
        }

        private static void CleanEmptyDivs(HtmlNode node)
        {
            // Looks only at direct children and takes a ToList snapshot before removing. A div
            // holding only a br tag has empty InnerText and counts as empty.
            foreach (var child in node.ChildNodes.Where(n => n.Name == "div" && (string.IsNullOrEmpty(n.InnerText) || n.InnerText == "<br>" || n.InnerText == "<br/>")).ToList())
            {
                int childIndex = node.ChildNodes.GetNodeIndex(child);
                // An empty div that is not the last child is replaced by a br to keep the line
                // break. The last one is simply dropped. Example:
                // "<div>a</div><div></div><div>b</div>" becomes "<div>a</div><br><div>b</div>".
                if (childIndex < node.ChildNodes.Count - 1)
                {
                    node.InsertAfter(new HtmlNode(HtmlNodeType.Element, node.OwnerDocument, childIndex + 1) { Name = "br" }, child);
                    node.RemoveChild(child);
                }
                else
                {
                    node.RemoveChild(child);
                }
            }
        }

        private static void RemoveUselessStyleAttributes(HtmlNode node)
        {
            // Default black text and white background declarations are removed from the serialized
            // inner HTML.
            node.InnerHtml = Regex.Replace(node.InnerHtml, "color: #000000;", "");
            node.InnerHtml = Regex.Replace(node.InnerHtml, "background-color: #ffffff;", "");
            // Runs last among these replacements, so style attributes emptied above are also
            // removed, even when they contain spaces.
            node.InnerHtml = Regex.Replace(node.InnerHtml, "style=\" *\"", "");
        }

        private static void SanityzeSpaces(HtmlNode node)
        {
            node.InnerHtml = node.InnerHtml.Replace("&nbsp;", " ");
        }

        /// <summary>
        /// Runs first, so later passes see divs instead of raw newlines.
        /// </summary>
        private static void SanityzeCarriageReturns(HtmlNode node)
        {
            node.InnerHtml = node.InnerHtml.Replace("\r\n", "\n");

            var parts = node.InnerHtml.Split('\n');

            // Single-line content is left unchanged. Otherwise each non-blank line becomes a div
            // and each blank line becomes a br. Example: "a\n\nb" becomes
            // "<div>a</div><br><div>b</div>".
            if (parts.Length > 1)
            {
                string newHtmlNodeContent = string.Empty;

                foreach (var part in parts)
                {
                    newHtmlNodeContent += string.IsNullOrWhiteSpace(part) ? "<br>" : "<div>" + part + "</div>";
                }

                node.InnerHtml = newHtmlNodeContent;
            }
        }

        public static string SanitizeHtmlContent(string original)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(original);
            HtmlNode docNode = doc.DocumentNode;

            // The order matters: font tags become spans before styles are normalized, and spans
            // are split before divs are added.
            SanityzeCarriageReturns(docNode);
            FormatFontTags(docNode);
            FormatInlineStyle(docNode);
            SeperateNestedSpans(docNode);
            SetDivContainers(docNode);
            CleanEmptyDivs(docNode);
            SanityzeSpaces(docNode);
            RemoveUselessStyleAttributes(docNode);

            // OuterHtml of the document node is the whole serialized result.
            return docNode.OuterHtml;
        }

        public static string GetStringContent(MinuteElementBase element)
        {
            // Null, empty or whitespace-only content gives an empty string without parsing.
            if (string.IsNullOrWhiteSpace(element.Content))
            {
                return string.Empty;
            }

            var doc = new HtmlDocument();
            // Replacing "<br>" with a space stops words on either side of a line break from
            // running together in InnerText. Only that exact lowercase form is replaced.
            doc.LoadHtml(element.Content.Replace("<br>", " "));

            return doc.DocumentNode.InnerText;
        }
    }
}
