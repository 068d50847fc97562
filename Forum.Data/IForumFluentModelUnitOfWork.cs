/*
 * Declares the unit of work the forum context implements, adding queryable post and thread sets.
 */
namespace Forum.Data
{
using System.Linq;
using Telerik.OpenAccess;

    public partial interface IForumFluentModelUnitOfWork :IUnitOfWork
    { 
     
        IQueryable<Forum.Data.Model.ForumPost> ForumPosts { get; }
     
        IQueryable<Forum.Data.Model.ForumThread> ForumThreads { get; }

    }
}
