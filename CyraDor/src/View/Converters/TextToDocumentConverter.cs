/*
 * Turns a string into an array of inlines in which each http or https URL becomes a clickable
 * Hyperlink and the text around the links becomes plain Runs. Convert passes the string to
 * ConvertToHyperlinkedText, which builds the pieces in a scratch Paragraph and copies them into
 * the array. Clicking a link hands its address to Process.Start. ConvertBack throws.
 */
using CyraDor.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CyraDor.View.Converters
{
    public class TextToDocumentConverter:IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value reaches Regex.Match, which throws ArgumentNullException.
            string Text = (string)value;
            Inline[] inlines = ConvertToHyperlinkedText(Text);
            return inlines;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        private Inline[] ConvertToHyperlinkedText(string GetText)
        {
            Paragraph contentParagraph;
            // 创建匹配URL的正则表达式
            Regex sPattern = new Regex(@"http(s)?://([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&amp;\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?", RegexOptions.IgnoreCase);

            contentParagraph = new Paragraph();
            Match reFind = sPattern.Match(GetText);

            #region 逻辑
            if (reFind != null && reFind.Length > 0)
            {
                int endIndex = 0;
                foreach (Match reNextPatten in sPattern.Matches(GetText))
                {
                    string sOutString = reNextPatten.Value;
                    int sFoundPosition = reNextPatten.Index;
                    if (sFoundPosition > endIndex)
                    {
                        contentParagraph.Inlines.Add(new Run(GetText.Substring(endIndex, sFoundPosition - endIndex)));
                    }

                    // Uri needs an absolute address; a match it rejects throws UriFormatException
                    // out of Convert.
                    Hyperlink hyperLink = new Hyperlink() { NavigateUri = new Uri(sOutString) };
                    hyperLink.Inlines.Add(sOutString);

                    hyperLink.NavigateUri = new Uri(sOutString);

                    hyperLink.Click += new System.Windows.RoutedEventHandler(hyperLink_Click);

                    contentParagraph.Inlines.Add(hyperLink);
                    endIndex = sFoundPosition + sOutString.Length;
                }
                if (endIndex < GetText.Length)
                {
                    contentParagraph.Inlines.Add(new Run(GetText.Substring(endIndex)));
                }
            }
            else
            {
                // With no URL, the whole text becomes a single Run.
                contentParagraph.Inlines.Add(new Run(GetText));
            }
#endregion
            // The inlines are copied out of the paragraph into a plain array, the form
            // InlineTextBlock accepts.
            Inline[] linecollection = new Inline[contentParagraph.Inlines.Count];
            contentParagraph.Inlines.CopyTo(linecollection, 0);
            return linecollection;
        }

        void hyperLink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hyperlink aLink = sender as Hyperlink;
            Process.Start(aLink.NavigateUri.ToString());
        }
    }
}
