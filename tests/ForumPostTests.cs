namespace Forum.Data.Tests
{
    using Forum.Data.Model;
    using Xunit;

    public class ForumPostTests
    {
        [Fact]
        public void SavedThreadAndPostsAreReadBackWithTheirThread()
        {
            string connection = Database.Create();
            ForumThread thread = new ForumThread("Forum", Guid.NewGuid());
            thread.Title = "Welcome";
            DateTime created = new DateTime(2026, 12, 1, 8, 30, 0);
            IForumFluentModelUnitOfWork unit = new ForumFluentModel(connection);
            unit.Add(thread);
            unit.Add(new ForumPost("Forum", Guid.NewGuid()) { Thread = thread, DateCreated = created, IsPublished = true });
            unit.Add(new ForumPost("Forum", Guid.NewGuid()) { Thread = thread, DateCreated = created.AddDays(1) });
            unit.SaveChanges();

            IForumFluentModelUnitOfWork next = new ForumFluentModel(connection);
            // A new context holds no objects yet, so the thread and posts come back from the file,
            // not from the unit that saved them.
            ForumThread found = next.ForumThreads.Single(t => t.Title == "Welcome");
            ForumPost[] posts = next.ForumPosts.OrderBy(p => p.DateCreated).ToArray();

            Assert.Equal(thread.Id, found.Id);
            // Same instance: every post's thread key resolves to the one thread object this
            // context has already read.
            Assert.All(posts, p => Assert.Same(found, p.Thread));
            Assert.Equal(new[] { created, created.AddDays(1) }, posts.Select(p => p.DateCreated));
            Assert.Equal(new[] { true, false }, posts.Select(p => p.IsPublished));
        }
    }
}
