/*
 * Holds the application's shared state as static fields, plus static helpers that every window
 * calls directly. LoadConfig fills the settings fields from the JSON file app.cnf. That includes
 * DataProvider's connection string and the margin and padding numbers parsed from their strings.
 * SaveConfig writes the same subset back, so story, chapter and search fields live only in memory.
 * The other helpers convert chapter text between plain text, the paragraph HTML used by
 * getTextFromPreview and SaveHTML, WPF XAML and RTF. They also count words, hash editor text and
 * read numbers out of labels and story names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.IO;
using Application = System.Windows.Application;

namespace SearchEngine
{
    public class ConfigSystem
    {
        /// <summary>
        /// Written to app.cnf by SaveConfig and restored by LoadConfig along with the other
        /// settings.
        /// </summary>
        public static string _USER = "";
        public static string _PASS = "";
        public static bool _LOGIN_CHECK = false;
        public static bool _CHANGE_DATA = false;
        public static int THREAD_SLEEP = 10;
        public static int _IS_SCROLL = 0;
        public static int _RESIZE_FORM = 0;
        public static double _FORM_WIDTH = 0;
        public static double _FORM_HEIGHT = 0;

        /* SETUP EDITOR CONFIG */
        public static double _EDITOR_WIDTH = 450;
        public static double _EDITOR_HEIGHT = 578;
        /// <summary>
        /// Space-separated integers in left, top, right, bottom order, for example "10 4 10 4";
        /// LoadConfig splits them into _MLEFT.._MBOTTOM and _PLEFT.._PBOTTOM, so each must hold
        /// four numbers divided by single spaces.
        /// </summary>
        public static String _EDITOR_MARGIN = "0 0 0 0";
        public static String _EDITOR_PADDING = "10 4 10 4";
        public static int _EDITOR_TIMESAVE = 3;
        /* SETUP EDITOR CONFIG */

        /* THÔNG TIN TRUYỆN */
        public static int _STORY_ID = 0;
        public static string _STORY_NAME = "";
        public static int _STORY_CHAPTER = 0;
        public static string _STORY_WORD = "";
        /* THÔNG TIN TRUYỆN */

        /* INSERT CHAPTER */
        public static int _CHAPER_INSERT_NUMCHAP = 0;
        public static string _CHAPER_INSERT_NAME = "";
        /* INSERT CHAPTER */

        /* SEARCH/REPLACE */
        public static string _SEARCH = "";
        public static string _REPLACE = "";
        /* SEARCH/REPLACE */

        /* INSERT VÀO QT_CHAPTER */
        public static int _CHAPTER_ID = 0;
        public static int _CHAPTER_NUMCHAP = 0;
        public static string _CHAPTER_NAME = "";
        /// <summary>
        /// Saved in app.cnf and read by ConvertPlainTextToXaml when it builds a document, so
        /// LoadConfig must run first for the saved size to take effect.
        /// </summary>
        public static double _FONT_SIZE = 20;
        public static string _TEXT_ALIGNMENT = "Left";
        /// <summary>
        /// LoadConfig overwrites these from _EDITOR_PADDING and _EDITOR_MARGIN, and SaveConfig does
        /// not write them, so a change made only here is lost on the next load.
        /// </summary>
        public static int _PLEFT = 0;
        public static int _PTOP = 0;
        public static int _PRIGHT = 0;
        public static int _PBOTTOM = 0;
        public static int _MLEFT = 0;
        public static int _MTOP = 0;
        public static int _MRIGHT = 0;
        public static int _MBOTTOM = 0;
        public static bool _INSERT_NEWCHAP = false;
        /* INSERT VÀO QT_CHAPTER */

        /* XỬ LÝ TÌM KIẾM */
        public static string _TYPE_RAW_COMPLETE = "";
        public static string _DOWNLOAD_EXPORT = "";
        /* XỬ LÝ TÌM KIẾM */
        public static string getTextFromPreview(string input)
        {
            // Only the exact opening tag with single quotes is removed and every closing tag
            // becomes a newline, so the output of SaveHTML("a\nb") comes back as "a\nb\n", with
            // one trailing newline.
            input = input.Replace("<p class='cls_content'>", "");
            input = input.Replace("</p>", "\n");
            return input;
        }

        public static void SaveConfig()
        {
            // The connection string is taken from DataProvider at save time, so a string changed
            // at run time is saved as well.
            var options = new JsonSerializerOptions { WriteIndented = true };
            var jsonString = JsonSerializer.Serialize(new ConfigApplication
            {
                USER = _USER,
                PASS = _PASS,
                IS_SCROLL = _IS_SCROLL,
                FONT_SIZE = _FONT_SIZE,
                EDITOR_WIDTH = _EDITOR_WIDTH,
                EDITOR_HEIGHT = _EDITOR_HEIGHT,
                RESIZE_FORM = _RESIZE_FORM,
                TEXT_ALIGNMENT = _TEXT_ALIGNMENT,
                STR_CONNECTION = DataProvider.CONECTION_STRING,
                EDITOR_MARGIN = _EDITOR_MARGIN,
                EDITOR_PADDING = _EDITOR_PADDING,
                EDITOR_TIMESAVE = _EDITOR_TIMESAVE
            }, options);

            // Relative path, so the file lands in the process working directory; WriteAllText
            // replaces any earlier content.
            File.WriteAllText("app.cnf", jsonString);
        }
        public static void LoadConfig()
        {
            // ReadAllText throws if app.cnf is missing and Deserialize throws on malformed JSON;
            // properties absent from the file leave null or zero in data, and a null margin or
            // padding string then fails in getMarginPadding.
            string jsonString = File.ReadAllText("app.cnf");
            var data = JsonSerializer.Deserialize<ConfigApplication>(jsonString);
            _USER = data.USER;
            _PASS = data.PASS;
            _IS_SCROLL = data.IS_SCROLL;
            _FONT_SIZE = data.FONT_SIZE;
            _EDITOR_WIDTH = data.EDITOR_WIDTH;
            _EDITOR_HEIGHT = data.EDITOR_HEIGHT;
            _RESIZE_FORM = data.RESIZE_FORM;
            _TEXT_ALIGNMENT = data.TEXT_ALIGNMENT;
            _EDITOR_MARGIN = data.EDITOR_MARGIN;
            _EDITOR_PADDING = data.EDITOR_PADDING;
            _EDITOR_TIMESAVE = data.EDITOR_TIMESAVE;

            // "0 0 0 0" gives all zeros and "10 4 10 4" gives left 10, top 4, right 10, bottom 4;
            // fewer than four parts throws IndexOutOfRangeException, and a double space yields an
            // empty part that int.Parse rejects.
            string[] margin = getMarginPadding(_EDITOR_MARGIN);
            _MLEFT = int.Parse(margin[0]);
            _MTOP = int.Parse(margin[1]);
            _MRIGHT = int.Parse(margin[2]);
            _MBOTTOM = int.Parse(margin[3]);

            string[] padding = getMarginPadding(_EDITOR_PADDING);
            _PLEFT = int.Parse(padding[0]);
            _PTOP = int.Parse(padding[1]);
            _PRIGHT = int.Parse(padding[2]);
            _PBOTTOM = int.Parse(padding[3]);


            // Set last, so every DataProvider call after LoadConfig uses the string from the file
            // instead of the built-in default.
            DataProvider.CONECTION_STRING = data.STR_CONNECTION;
        }

        public static string[] getMarginPadding(string text)
        {
            // Splits on single spaces and keeps empty entries; a null text throws.
            string[] list = text.Split(new char[] { ' ' });
            return list;
        }

        public static string CurrentDateTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string formatNumber(int value)
        {
            // The # placeholders print nothing for zero, so 0 formats as "" and gives " words",
            // caught below; 12345 gives "12,345 words" with the current culture's group separator.
            string format = $"{value:#,##}" + " words";
            if (format == " words")
                return "0 words";
            return format;
        }

        public static int WordsCount(string str)
        {
            // Tabs are not delimiters here, unlike in CountWordsInRichTextBox, so "a\tb c" counts
            // 2 here and 3 there; repeated separators add no empty words.
            char[] delimiters = { ' ', '\r', '\n' };
            int wordCount = str.Split(delimiters, StringSplitOptions.RemoveEmptyEntries).Length;
            return wordCount;
        }

        /// <summary>
        /// Returns the lowercase 32-character hex MD5 of the box's whole text as UTF-8, so
        /// formatting changes alone leave it unchanged; a null box or any failure yields an empty
        /// string.
        /// </summary>
        public static string Md5Hash(RichTextBox richTextBox)
        {
            if (richTextBox == null) return string.Empty;

            try
            {
                var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                string text = textRange.Text;

                using (var md5 = MD5.Create())
                {
                    byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                    var sb = new StringBuilder();
                    foreach (byte b in bytes)
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public static int TryINT(string text)
        {
            // Drops commas, then parses the first space-separated token, so "12,345 words" gives
            // 12345, reading back formatNumber's output where the group separator is a comma; a
            // non-numeric first token throws.
            return int.Parse(text.Replace(",", string.Empty).Split(' ')[0]);
        }

        public static int TryINT2(string text)
        {
            // Parses the second token, e.g. "Chapter 12" gives 12; text without a space throws
            // IndexOutOfRangeException.
            return int.Parse(text.Split(' ')[1]);
        }

        public static int TryINT3(string text)
        {
            // Cuts the first token before removing commas: "12,345 words" becomes "12,345" and
            // then 12345.
            return TryINT(text.Split(' ')[0]);
        }
        public static string ReplaceText(string input, string oldValue, string newValue)
        {
            // string.Replace throws ArgumentException for an empty oldValue, so null or empty
            // input or search text returns the input unchanged instead.
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(oldValue))
                return input;

            return input.Replace(oldValue, newValue);
        }

        public static String SaveHTML(String text)
        {
            List<String> list = new List<String>();
            // Every '\n'-separated piece becomes a paragraph, empty pieces included, and a '\r'
            // before the newline stays inside the tag; empty text gives one empty paragraph.
            list.AddRange(text.Split('\n'));

            string textHTML = "";
            foreach (string item in list)
            {
                textHTML += "<p class='cls_content'>" + item + "</p>";
            }

            return textHTML;
        }

        public static int CountWordsInRichTextBox(RichTextBox richTextBox)
        {
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            string text = textRange.Text;
            string[] words = text.Split(new char[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length;
        }

        public static string GetRichTextBoxXamlContent(RichTextBox richTextBox)
        {
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            using (MemoryStream ms = new MemoryStream())
            {
                // Serialises the whole document with its formatting as a XAML fragment, the kind
                // of string LoadXamlContentToRichTextBox loads back.
                textRange.Save(ms, DataFormats.Xaml);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }
        public static string ConvertPlainTextToXaml(string plainText)
        {
            FlowDocument doc = new FlowDocument
            {
                FontFamily = new FontFamily("Noto Serif"),
                TextAlignment = TextAlignment.Left,
                FontSize = ConfigSystem._FONT_SIZE,
                FontStretch = FontStretches.Normal,
                IsHyphenationEnabled = false,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.White
            };

            foreach (var line in plainText.Split('\n'))
            {
                var paragraphText = line.TrimEnd('\r'); // bỏ ký tự \r nếu có
                // Blank and whitespace-only lines are dropped, so "a\r\n\r\nb" yields two
                // paragraphs; the trimmed '\r' keeps Windows line endings out of the text.
                if (!string.IsNullOrWhiteSpace(paragraphText))
                {
                    var paragraph = new Paragraph(new Run(paragraphText));
                    doc.Blocks.Add(paragraph);
                }
            }

            TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
            using (MemoryStream ms = new MemoryStream())
            {
                range.Save(ms, DataFormats.Xaml);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static void LoadXamlContentToRichTextBox(System.Windows.Controls.RichTextBox richTextBox, string xamlContent)
        {
            // A null box or blank XAML leaves the current content untouched; otherwise Load
            // replaces the whole document and throws on XAML it cannot read.
            if (richTextBox == null || string.IsNullOrWhiteSpace(xamlContent))
                return;

            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xamlContent)))
            {
                textRange.Load(ms, DataFormats.Xaml);
            }
        }

        public static string ConvertRtfToPlainText(string rtfString)
        {
            string plainText = string.Empty;
            ExceptionDispatchInfo error = null;

            // WPF controls need a single-threaded apartment, so the work runs on a new STA thread
            // and Join blocks the caller until the closure has set plainText; a failure, such as
            // text that is not RTF, is thrown again on the caller's thread.
            Thread t = new Thread(() =>
            {
                try
                {
                    var richTextBox = new System.Windows.Controls.RichTextBox();
                    var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

                    using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(rtfString)))
                    {
                        textRange.Load(ms, DataFormats.Rtf);
                    }

                    plainText = textRange.Text;
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
            });

            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            error?.Throw();
            return plainText;
        }
        public static int ConvertStringToInt(string input, int defaultValue = 0)
        {
            int result;
            // Any unparsable value, including null, an overflowing number or "12a", gives
            // defaultValue.
            return int.TryParse(input, out result) ? result : defaultValue;
        }

        public static string ConvertXamlToRtf(string xamlString)
        {
            StringReader stringReader = new StringReader(xamlString);
            XmlReader xmlReader = XmlReader.Create(stringReader);

            object loadedObject = XamlReader.Load(xmlReader);
            FlowDocument flowDocument = new FlowDocument();

            // A Section or Paragraph root becomes the only block of a new document, a FlowDocument
            // root is used as it is, and any other root throws InvalidCastException.
            if (loadedObject is Section section)
            {
                flowDocument.Blocks.Add(section);
            }
            else if (loadedObject is Paragraph paragraph)
            {
                flowDocument.Blocks.Add(paragraph);
            }
            else if (loadedObject is FlowDocument flow)
            {
                flowDocument = flow;
            }
            else
            {
                throw new InvalidCastException("Unsupported XAML content type: " + loadedObject.GetType().Name);
            }

            TextRange range = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            using (MemoryStream ms = new MemoryStream())
            {
                range.Save(ms, DataFormats.Rtf);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static string ConvertXamlToPlainText(string xamlContent)
        {
            try
            {
                // Chuyển đổi XAML thành document
                return Application.Current.Dispatcher.Invoke(() =>
                {
                    // Tạo RichTextBox tạm thời (không cần gắn vào UI)
                    RichTextBox richTextBox = new RichTextBox();
                    richTextBox.Visibility = Visibility.Hidden; // không cần hiển thị thật

                    // Runs through Dispatcher.Invoke on the application's UI thread and hands its
                    // string back synchronously; the fragment is wrapped in a FlowDocument root
                    // declaring the WPF namespaces, so it must be block content such as Paragraph
                    // or Section.
                    string wrappedXaml = $@"
                    <FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                                  xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>
                        {xamlContent}
                    </FlowDocument>";

                    using (StringReader stringReader = new StringReader(wrappedXaml))
                    using (XmlReader reader = XmlReader.Create(stringReader))
                    {
                        FlowDocument document = (FlowDocument)XamlReader.Load(reader);
                        richTextBox.Document = document;

                        // Lấy toàn bộ nội dung plain text từ RichTextBox
                        return ExtractPlainTextFromRichTextBox(richTextBox);
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures are returned, not thrown, so the result is a string even when
                // conversion failed, starting with this prefix and the exception message.
                return "[Lỗi chuyển đổi XAML]: " + ex.Message;
            }
        }

        private static string ExtractPlainTextFromRichTextBox(RichTextBox richTextBox)
        {
            TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            // Trim removes outer whitespace, including the line break after the last paragraph.
            return range.Text.Trim();
        }

        public static int getVersionName(string input)
        {
            // Reads the number from the first tag like "[v3]" or "[3]", any case: "Story [V12]"
            // gives 12; a name with no tag gives 1, and a number too large for int gives 0 through
            // ConvertStringToInt.
            var match = System.Text.RegularExpressions.Regex.Match(input, @"\[v?(\d+)\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return ConvertStringToInt(match.Groups[1].Value);
            }

            return 1;
        }

        public static String getNewStoryName(string input)
        {
            // Removes every version tag with the whitespace before it and trims the ends, so
            // "Story [v2] extra" becomes "Story extra".
            return System.Text.RegularExpressions.Regex.Replace(input, @"\s*\[v?\d+\]", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim();
        }
    }
}
