/*
 * Inserts two stories and their chapters into a live database, then reads them back with the SQL
 * of the main window's story list, keyword search and chapter view. Each story name carries a
 * fresh GUID so this run's rows can be told apart from rows already in the table, since the test
 * does not delete what it adds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SearchEngine;
using Xunit;

namespace SearchEngine.Tests
{
    // Runs the main window's queries through DataProvider against the database of story_db.sql,
    // with the connection string that the program loads from app.cnf.
    [Collection("Static state")]
    public class DatabaseTests
    {
        /// <summary>
        /// Looks the new story up by name, so the name must be unique for Rows[0] to be this story;
        /// the GUID tag gives that.
        /// </summary>
        private static int AddStory(string name, DateTime updateAt)
        {
            Assert.True(DataProvider.ExecuteNonQuery("INSERT INTO stories (name, update_at) VALUES ( @name , @update_at )",
                new object[] { name, updateAt }));
            return new DTO_Stories(DataProvider.ExecuteQuery("SELECT id, name FROM stories WHERE name = @name",
                new object[] { name }).Rows[0]).Id;
        }

        /// <summary>
        /// Chapter text is stored as SaveHTML's paragraph HTML, the form that the LIKE search and
        /// getTextFromPreview read.
        /// </summary>
        private static void AddChapter(int storyId, int numchap, string text)
        {
            DataProvider.ExecuteNonQuery("INSERT INTO chapters (story_id, numchap, preview) VALUES ( @story_id , @numchap , @preview )",
                new object[] { storyId, numchap, ConfigSystem.SaveHTML(text) });
        }

        [Fact]
        public void StoryListSearchAndChapterView()
        {
            // LoadConfig has to run first because it sets the connection string DataProvider uses.
            ConfigSystem.LoadConfig();
            string tag = Guid.NewGuid().ToString("N");
            int older = AddStory("Older " + tag, new DateTime(2024, 1, 1));
            // The newer story is inserted second, so getting [newer, older] shows the list follows
            // update_at DESC and not insertion order.
            int newer = AddStory("Newer " + tag, new DateTime(2024, 6, 1));

            // Story list, as LoadStories reads it.
            var stories = new List<DTO_Stories>();
            foreach (DataRow row in DataProvider.ExecuteQuery("SELECT id, name FROM stories ORDER BY update_at DESC").Rows)
                stories.Add(new DTO_Stories(row));
            // Other stories may be in the table, so only those ending with this run's tag are
            // compared.
            var ours = stories.Where(s => s.Name.EndsWith(tag)).Select(s => s.Id).ToList();
            Assert.Equal(new[] { newer, older }, ours);

            // Chapters go in as 3, 1, 2 so that the ORDER BY numchap in the search is what puts
            // them in order.
            AddChapter(newer, 3, "The dragon came back.\nIt slept.");
            AddChapter(newer, 1, "A dragon was seen.");
            AddChapter(newer, 2, "Nothing happened.");
            AddChapter(older, 1, "Another dragon.");

            // Keyword search, as txbKeyword_KeyDown runs it.
            var query = "SELECT id, numchap FROM chapters WHERE story_id = @story_id AND preview LIKE @keyword ORDER BY numchap ASC";
            var chapters = new List<DTO_Chapters>();
            // Chapter 2 has no "dragon" and the older story's match has another story_id, so only
            // chapters 1 and 3 remain.
            foreach (DataRow row in DataProvider.ExecuteQuery(query, new object[] { newer, "%" + "dragon" + "%" }).Rows)
                chapters.Add(new DTO_Chapters(row));
            Assert.Equal(new[] { "Chapter 1", "Chapter 3" }, chapters.Select(c => c.Chapter));

            // Chapter view, as dgvChapters_MouseDoubleClick loads it.
            var dt = DataProvider.ExecuteQuery($"SELECT preview FROM chapters WHERE id = {chapters[1].Id}");
            // chapters[1] is chapter 3; its two lines come back with a newline after each.
            Assert.Equal("The dragon came back.\nIt slept.\n", ConfigSystem.getTextFromPreview(dt.Rows[0]["preview"].ToString()));

            // An update that matches no row, as no story has id -1, gives false.
            Assert.False(DataProvider.ExecuteNonQuery("UPDATE stories SET name = @name WHERE id = @id", new object[] { "none", -1 }));
            // Comparing with the int 3 requires the scalar to come back as a boxed int, not
            // another numeric type.
            Assert.Equal(3, DataProvider.ExecuteScalar($"SELECT numchap FROM chapters WHERE id = {chapters[1].Id}"));
        }
    }
}
