/*
 * Main window that loads settings, fills the story list and searches one story's chapters by
 * keyword. Pressing Enter in the keyword box lists the chapters whose preview contains the
 * keyword. Double-clicking one loads its preview on a worker thread, shows it as plain text and
 * highlights the keyword. The two handlers share the story ComboBox's selected Id and the keyword
 * box's text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;

namespace SearchEngine
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Runs before any query so DataProvider uses the connection string from app.cnf; a
            // missing or bad file throws here, before the window appears.
            ConfigSystem.LoadConfig();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadStories();
        }

        private void LoadStories()
        {
            try
            {
                // Newest updates first, so the story selected by default below is the most
                // recently updated one.
                string query = "SELECT id, name FROM stories ORDER BY update_at DESC";
                var stories = new List<DTO_Stories>();

                foreach (System.Data.DataRow row in DataProvider.ExecuteQuery(query).Rows)
                {
                    var story = new DTO_Stories(row);
                    stories.Add(story);
                }

                cmbStories.Items.Clear();
                cmbStories.ItemsSource = stories;
                cmbStories.DisplayMemberPath = "Name"; // Hiển thị Name
                cmbStories.SelectedValuePath = "Id"; // Lấy giá trị Id

                if (stories.Count > 0)
                {
                    cmbStories.SelectedIndex = 0; // chọn mặc định truyện đầu tiên
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading stories: " + ex.Message);
            }
        }

        private void txbKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    // Unboxing needs a selected story: with none, SelectedValue is null and the cast
                    // throws NullReferenceException, shown below as a message.
                    var story_id = (int)cmbStories.SelectedValue;
                    string keyword = txbKeyword.Text;

                    // LIKE runs over the paragraph HTML in preview, so a keyword can also match tag
                    // text; an empty keyword matches every chapter, and % or _ in the keyword act as
                    // wildcards.
                    var query = "SELECT id, numchap FROM chapters WHERE story_id = @story_id AND preview LIKE @keyword ORDER BY numchap ASC";
                    var chapters = new List<DTO_Chapters>();

                    foreach (System.Data.DataRow row in DataProvider.ExecuteQuery(query, new object[] { story_id, "%" + keyword + "%" }).Rows)
                    {
                        var chapter = new DTO_Chapters(row);
                        chapters.Add(chapter);
                    }

                    dgvChapters.ItemsSource = null;
                    dgvChapters.ItemsSource = chapters;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error searching chapters: " + ex.Message);
                }
            }
        }

        private async void dgvChapters_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var source = dgvChapters.SelectedItem;
            // SelectedItem is null when the double-click lands outside a row, and the pattern
            // match then skips the load.
            if (source is DTO_Chapters selectedChapter)
            {
                try
                {
                    // The query runs on a pool thread; after await the code continues on the UI
                    // thread, where the RichTextBox may be changed.
                    var preview = await Task.Run(() =>
                    {
                        var query = $"SELECT preview FROM chapters WHERE id = {selectedChapter.Id}";
                        var dt = DataProvider.ExecuteQuery(query);
                        if (dt.Rows.Count > 0)
                        {
                            return ConfigSystem.getTextFromPreview(dt.Rows[0]["preview"].ToString());
                        }
                        return null;
                    });
                    if (preview != null)
                    {
                        rtxbMain.Document.Blocks.Clear();
                        rtxbMain.AppendText(preview);
                        // Uses the keyword box's current text, which differs from the listed
                        // search if the box was edited since.
                        HighlightText(rtxbMain, txbKeyword.Text);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Lỗi khi tải preview chương: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Clears all formatting first, removing earlier highlights, then walks content positions;
        /// in each text run it colours the first case-insensitive match and resumes at the match
        /// end, so later matches in the same run are found on later passes. A match split across
        /// two runs is not found.
        /// </summary>
        private void HighlightText(RichTextBox rtb, string searchText)
        {
            TextRange fullRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            fullRange.ClearAllProperties();

            if (string.IsNullOrEmpty(searchText))
                return;

            var pointer = rtb.Document.ContentStart;
            while (pointer != null && pointer.CompareTo(rtb.Document.ContentEnd) < 0)
            {
                if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    var text = pointer.GetTextInRun(LogicalDirection.Forward);
                    var index = text.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase);

                    if (index >= 0)
                    {
                        var start = pointer.GetPositionAtOffset(index);
                        var end = start.GetPositionAtOffset(searchText.Length);
                        var range = new TextRange(start, end);
                        range.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Yellow);
                        range.ApplyPropertyValue(TextElement.ForegroundProperty, Brushes.Black);
                        pointer = end;
                        continue;
                    }
                }
                pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
            }
        }
    }

    public class DTO_Stories
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public DTO_Stories(System.Data.DataRow row)
        {
            Id = int.Parse(row["id"].ToString());
            Name = row["name"].ToString();
        }
    }

    public class DTO_Chapters
    {
        public int Id { get; set; }
        public string Chapter { get; set; }
        public DTO_Chapters(System.Data.DataRow row)
        {
            Id = int.Parse(row["id"].ToString());
            // A NULL numchap comes back as DBNull, whose ToString is empty, giving "Chapter ";
            // this text fills the grid's Chapter column.
            Chapter = "Chapter " + row["numchap"]?.ToString();
        }
    }
}
