namespace Forum.Data.Tests
{
    using System.Data;
    using Forum.Data.Model;
    using Telerik.OpenAccess;
    using Xunit;

    public class UnitOfWorkTests
    {
        private const string Spyder = "Forum.Data.Model.Spyder";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own database file.
        /// </summary>
        private readonly string connection = Database.Create();

        [Fact]
        public void ChangedAndDeletedRecordsAreSaved()
        {
            this.Add(Spyder, "a", "b");
            IForumFluentModelUnitOfWork unit = this.Open();
            DataItem a = Find(unit, "a");
            a.SetFieldValue("Title", "changed");
            a.ModifiedBy = "Editor";
            unit.Delete(Find(unit, "b"));
            // Deleting an object that is only added drops the add, so nothing is inserted or
            // deleted for it.
            unit.Delete(this.Add(unit, Spyder, "unsaved"));
            unit.SaveChanges();

            IForumFluentModelUnitOfWork next = this.Open();
            Assert.Equal(new[] { "changed" }, Titles(next));
            Assert.Equal("Editor", Find(next, "changed").ModifiedBy);
        }

        [Fact]
        public void SavingARecordChangedBySomeoneElseFailsAndKeepsNothing()
        {
            this.Add(Spyder + "2", "a");
            IForumFluentModelUnitOfWork first = this.Open();
            IForumFluentModelUnitOfWork second = this.Open();
            Find(first, "a").SetFieldValue("Title", "first");
            Find(second, "a").SetFieldValue("Title", "second");
            // Added to second so that the failed save also shows this insert rolled back with the
            // transaction.
            this.Add(second, Spyder, "lost");
            first.SaveChanges();

            // The row no longer holds the values second read, so its update changes no row and the
            // save throws before commit.
            Assert.Throws<DBConcurrencyException>(() => second.SaveChanges());
            Assert.Equal(new[] { "first" }, Titles(this.Open()));
        }

        [Fact]
        public void ClearChangesForgetsAddsAndDeletesAndRestoresSavedValues()
        {
            this.Add(Spyder, "a", "b");
            IForumFluentModelUnitOfWork unit = this.Open();
            DataItem a = Find(unit, "a");
            a.SetFieldValue("Title", "changed");
            unit.Delete(Find(unit, "b"));
            this.Add(unit, Spyder, "added");
            unit.ClearChanges();
            // Nothing is written here: no adds or deletes remain, and the restored values equal
            // the tracked ones.
            unit.SaveChanges();

            Assert.Equal("a", a.FieldValue<string>("Title"));
            Assert.Equal(new[] { "a", "b" }, Titles(this.Open()));
        }

        [Fact]
        public void GetObjectByKeyReturnsTheHeldRecordAndThrowsWithoutARow()
        {
            this.Add(Spyder, "a");
            IForumFluentModelUnitOfWork unit = this.Open();
            DataItem a = Find(unit, "a");

            Assert.Same(a, unit.GetObjectByKey<DataItem>(new ObjectKey(Spyder, a.Id)));
            // Only one record exists in this new database, so the next key has no row.
            Assert.ThrowsAny<Exception>(() => unit.GetObjectByKey<DataItem>(new ObjectKey(Spyder, a.Id + 1)));
        }

        [Fact]
        public void GetAllOfDataItemReturnsSpyderAndSpyder2Rows()
        {
            this.Add(Spyder, "a");
            this.Add(Spyder + "2", "b");

            // GetAll<DataItem> reads every mapped concrete type assignable to DataItem, so rows
            // from both tables come back.
            Assert.Equal(new[] { Spyder, Spyder + "2" }, this.Open().GetAll<DataItem>().Select(i => i.GetType().FullName).OrderBy(n => n));
        }

        private static DataItem Find(IUnitOfWork unit, string title)
        {
            return unit.GetAll<DataItem>().Single(i => i.FieldValue<string>("Title") == title);
        }

        private static IEnumerable<string> Titles(IUnitOfWork unit)
        {
            return unit.GetAll<DataItem>().Select(i => i.FieldValue<string>("Title")).OrderBy(t => t);
        }

        private IForumFluentModelUnitOfWork Open()
        {
            return new ForumFluentModel(this.connection);
        }

        private DataItem Add(IUnitOfWork unit, string type, string title)
        {
            // The item comes from a separate context; only the unit it is added to will insert it.
            DataItem item = (DataItem)new ForumFluentModel(this.connection).CreateInstance(type);
            item.SetFieldValue("Title", title);
            unit.Add(item);
            return item;
        }

        private void Add(string type, params string[] titles)
        {
            IForumFluentModelUnitOfWork unit = this.Open();
            foreach (string title in titles)
            {
                this.Add(unit, type, title);
            }

            unit.SaveChanges();
        }
    }
}
