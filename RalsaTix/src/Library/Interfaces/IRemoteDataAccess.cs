/*
 * Declares the web service operations that RemoteDataAccess implements. These cover login grants,
 * the profile, disciplines with their author, lectionary week, verses and blog posts, comments,
 * bookmarks, notification registrations and store receipt checks. Reads return models, and writes
 * return either a bool task or a plain task. Push and email registration each take a channel from
 * GetNotificationChannel plus the address to register.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using RalsaTix.Library.Supports;
using RalsaTix.Models;

namespace RalsaTix.Library.Interfaces
{
    /// <summary>
    /// Web service reads and writes used by DataManager.
    /// </summary>
    public interface IRemoteDataAccess
    {
        Task<LoginModel> Login(string code);
        Task<LoginModel> LoginWithFacebook(string token);
        Task<LoginModel> LoginWithApple(AppleAccount appleAccount);
        Task<ProfileModel> GetProfile();
        Task<bool> SaveProfileChanges(string profilePhoto, string userName);
        /// <summary>
        /// Resolves to true when the name is already taken, not when it is free.
        /// </summary>
        Task<bool> VerifyUserName(string userName);
        Task<List<DisciplineModel>> GetDisciplines(string appLanguage, int pageNumber);
        Task<DisciplineModel> GetDiscipline(string disciplineId);
        Task<LectionaryWeekModel> GetDisciplineLectionaryWeek(string disciplineId);
        Task<List<DisciplineModel>> GetFilterDisciplines(string appLanguage, int pageNumber, string filter);
        Task<List<BookmarkModel>> GetBookmarks();
        Task<bool> SaveBookmark(BookmarkModel bookmark);
        Task<bool> UpdateBookmark(BookmarkModel bookmark);
        Task<bool> DeleteBookmark(int bookmarkId);
        /// <summary>
        /// True when the server has a bookmark for the discipline.
        /// </summary>
        Task<bool> CheckDisciplineBookmark(string disciplineId);
        Task<string> GetDisciplineIdFromBookmark(int bookmarkId);
        Task<NotificationChannelModel> GetNotificationChannel(string appLanguage, string type);
        /// <summary>
        /// Takes a discipline id, not an author id; GetBlogPostsByAuthorId is the member keyed by
        /// author.
        /// </summary>
        Task<AuthorModel> GetAuthor(string disciplineId);
        Task<BibleVerseModel> GetBibleVerse(string bibleVerseId);
        Task<bool> SendComment(string disciplineId, string comment);
        Task<List<CommentModel>> GetComments(string disciplineId, int page);
        Task<bool> HasMobileNotification();
        Task<bool> HasEmailNotification();
        /// <summary>
        /// The token is the device's push token, registered on the given channel.
        /// </summary>
        Task CreateMobilePushNotification(NotificationChannelModel channel, string token);
        Task DeleteMobilePushNotification();
        Task CreateEmailNotification(NotificationChannelModel channel, string email);
        Task DeleteEmailNotification();
        Task<bool> VerifyReceiptGoogle(InAppBillingPurchase purchase);
        Task<bool> VerifyReceiptApple(InAppBillingPurchase purchase);
        Task<List<BlogPostModel>> GetBlogPostsByAuthorId(string authorId);
    }
}
