/*
 * Declares synchronous cache lookups that match the web service reads of IRemoteDataAccess and
 * take the same key parameters, plus one update of a cached discipline. Bookmarks, logins, profile
 * writes and notification registrations have no member here.
 */
using System.Collections.Generic;
using RalsaTix.Models;

namespace RalsaTix.Library.Interfaces
{
    /// <summary>
    /// Cached web service answers; isValid tells whether the cached entry is still fresh.
    /// </summary>
    public interface ICacheDataAccess
    {
        ProfileModel GetProfile(out bool isValid);
        List<DisciplineModel> GetDisciplines(string appLanguage, int pageNumber, out bool isValid);
        DisciplineModel GetDiscipline(string disciplineId, out bool isValid);
        LectionaryWeekModel GetDisciplineLectionaryWeek(string disciplineId, out bool isValid);
        List<DisciplineModel> GetFilterDisciplines(string appLanguage, int pageNumber, string filter, out bool isValid);
        /// <summary>
        /// Keyed by discipline id, like the remote author read.
        /// </summary>
        AuthorModel GetAuthor(string disciplineId, out bool isValid);
        List<CommentModel> GetComments(string disciplineId, int page, out bool isValid);
        NotificationChannelModel GetNotificationChannel(string appLanguage, string type, out bool isValid);
        BibleVerseModel GetBibleVerse(string bibleVerseId, out bool isValid);
        string GetDisciplineIdFromBookmark(int bookmarkId, out bool isValid);
        List<BlogPostModel> GetBlogPostsByAuthorId(string authorId, out bool isValid);
        /// <summary>
        /// The only write: it takes a new comment count for a cached discipline. The meaning of the
        /// returned bool is left to the implementation.
        /// </summary>
        bool UpdateDiscipline(string disciplineId, int commentsCount);
    }
}
