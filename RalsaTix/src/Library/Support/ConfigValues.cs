/*
 * Builds every web service and web page address from one base URL, which is read when the class is
 * first used. The {n} placeholders in these addresses are filled by callers through string.Format.
 * The class also holds the sign-in client values and redirect address, the store product ids, the
 * cache database name and version, and one shared instance of each data source. Static readonly
 * fields are initialised in textual order, so a field built from another must stay below it. For
 * example, moving WebServiceDisciplinesComments above WebServiceComments would make it just
 * "?page={1}".
 */
using System;
using RalsaTix.Library.DataAccess;
using RalsaTix.Library.Interfaces;
using RalsaTix.Library.Managers;

namespace RalsaTix.Library.Support
{
    /// <summary>
    /// App settings: the web service addresses, the pages opened in the browser, sign-in and store
    /// values, the cache database and the data sources DataManager uses.
    /// </summary>
    public static class ConfigValues
    {
        #region Web Service
        // Read once at start; RALSATIX_API_URL points the app at the web service.
        public static readonly string BaseUrl = (Environment.GetEnvironmentVariable("RALSATIX_API_URL") ?? "http://127.0.0.1:5080/").TrimEnd('/') + "/";

        /// <summary>
        /// TrimEnd strips every trailing slash before one is added back, so BaseUrl ends in exactly
        /// one slash. That is why each path below is appended without a leading slash. This token
        /// address receives every grant that RequestToken posts.
        /// </summary>
        public static readonly string WebServiceAuthentication = BaseUrl + "oauth/token";
        public static readonly string WebServiceProfile = BaseUrl + "api/v1/profile";
        // {0} user name
        public static readonly string WebServiceVerifyUserName = BaseUrl + "api/v1/profile/username_exists?username={0}";
        // {0} language, {1} page
        public static readonly string WebServicesDisciplines = BaseUrl + "api/v1/disciplines?locale={0}&page={1}";
        // {0} language, {1} page, {2} search text
        public static readonly string WebServicesFilterDisciplines = BaseUrl + "api/v1/disciplines?locale={0}&page={1}&filter={2}";
        // {0} discipline id
        public static readonly string WebServicesDiscipline = BaseUrl + "api/v1/disciplines/{0}";
        /// <summary>
        /// {0} is the discipline id here and in the author, comments and bookmark-state addresses
        /// below.
        /// </summary>
        public static readonly string WebServiceDisciplineLectionaryWeeks = BaseUrl + "api/v1/disciplines/{0}/lectionary_week";
        public static readonly string WebServiceAuthor = BaseUrl + "api/v1/disciplines/{0}/author";
        /// <summary>
        /// Also the POST address for a new comment. The paged read below adds ?page={1} to it, so
        /// {0} stays the discipline id there.
        /// </summary>
        public static readonly string WebServiceComments = BaseUrl + "api/v1/disciplines/{0}/comments";
        // {0} discipline id, {1} page
        public static readonly string WebServiceDisciplinesComments = WebServiceComments + "?page={1}";
        public static readonly string WebServiceDisciplineIsBookmarked = BaseUrl + "api/v1/disciplines/{0}/bookmark";
        // {0} bible verse id
        public static readonly string WebServiceBibleVerses = BaseUrl + "api/v1/bible_verses/{0}";
        // {0} author id
        public static readonly string WebServicesBlogPostsDisciplines = BaseUrl + "api/v1/authors/{0}/blog_posts";
        // No placeholder: creating a bookmark and changing its note (the id goes in the body).
        public static readonly string WebServiceBookmarks = BaseUrl + "api/v1/bookmarks";
        // {0} bookmark id
        public static readonly string WebServiceBookmark = WebServiceBookmarks + "/{0}";
        /// <summary>
        /// {0} is the bookmark id. This is built on WebServiceBookmark, which must stay declared
        /// above it.
        /// </summary>
        public static readonly string WebServiceDisciplineBookmark = WebServiceBookmark + "/discipline";
        // {0} language, {1} channel type ("mobile_push" or "email")
        public static readonly string WebServiceNotificationChannel = BaseUrl + "api/v1/notification_channels?locale={0}&type={1}";
        /// <summary>
        /// POST address for a new push or email registration; the type-filtered form below serves
        /// both checking and deleting.
        /// </summary>
        public static readonly string WebServiceNotificationRegistrations = BaseUrl + "api/v1/notification_registrations";
        // {0} channel type
        public static readonly string WebServiceNotificationRegistrationsByType = WebServiceNotificationRegistrations + "?type={0}";
        /// <summary>
        /// Receipt check addresses, one for each store.
        /// </summary>
        public static readonly string WebServiceReceiptGoogle = BaseUrl + "api/v1/receipts/google";
        public static readonly string WebServiceReceiptApple = BaseUrl + "api/v1/receipts/apple";
        #endregion

        #region Sign-in
        /// <summary>
        /// Sent in every token request body and appended to the login and registration page
        /// addresses.
        /// </summary>
        public static readonly string ClientId = "ralsatix-app";
        public static readonly string ClientSecret = "ralsatix-app-secret";
        // The sign-in pop-ups watch for this address; the server sends it back with ?code=...
        public static readonly string RedirectUri = "ralsatix://oauth";
        /// <summary>
        /// The redirect address is escaped because it sits inside a query string; the client id is
        /// appended as it is.
        /// </summary>
        public static readonly string LoginUrl = BaseUrl + "oauth/authorize?response_type=code&client_id=" + ClientId + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri);
        /// <summary>
        /// Same query as LoginUrl, on the register path.
        /// </summary>
        public static readonly string RegistrationUrl = BaseUrl + "oauth/register?response_type=code&client_id=" + ClientId + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri);
        /// <summary>
        /// Permissions requested at Facebook sign-in.
        /// </summary>
        public static readonly string[] FacebookPermissions = { "email", "public_profile" };
        #endregion

        #region Web Pages
        public static readonly string AboutUrl = BaseUrl + "about";
        public static readonly string HelpUrl = BaseUrl + "help";
        public static readonly string PrivacyPolicyUrl = BaseUrl + "privacy";
        public static readonly string TermsOfServiceUrl = BaseUrl + "terms";
        /// <summary>
        /// TermOfUseUrl holds the same address; it must stay below TermsOfServiceUrl or it would be
        /// null.
        /// </summary>
        public static readonly string TermOfUseUrl = TermsOfServiceUrl;
        // {0} blog post or author id
        public static readonly string BlogPostAuthor = BaseUrl + "blog/{0}";
        // {0} discipline id
        public static readonly string WebServicesShareDisciplines = BaseUrl + "disciplines/{0}";
        // {0} user id, {1} subscription id
        public static readonly string ManagerSubscriptionIosUrl = BaseUrl + "users/{0}/subscriptions/{1}";
        /// <summary>
        /// The two cancel pages differ only in the store query value.
        /// </summary>
        public static readonly string CancelSubscriptionAndroidUrl = BaseUrl + "subscriptions/cancel?store=google";
        public static readonly string CancelSubscriptionIosUrl = BaseUrl + "subscriptions/cancel?store=apple";
        /// <summary>
        /// A tel: address for starting a phone call.
        /// </summary>
        public static readonly string Number = "tel:+18005550199";
        #endregion

        #region Store
        /// <summary>
        /// Monthly and yearly product ids; the Google and Apple fields hold the same values.
        /// </summary>
        public static readonly string SubscriptionMonthlyGoogleId = "com.devoapp.thesolbemex.monthly";
        public static readonly string SubscriptionYearlyGoogleId = "com.devoapp.thesolbemex.yearly";
        public static readonly string SubscriptionMonthlyAppleId = "com.devoapp.thesolbemex.monthly";
        public static readonly string SubscriptionYearlyAppleId = "com.devoapp.thesolbemex.yearly";
        public static readonly string DeveloperPayloadMonthlyGoogle = PurchaseManager.PayloadMonthly;
        public static readonly string DeveloperPayloadYearlyGoogle = PurchaseManager.PayloadYearly;
        public static readonly string DeveloperPayloadMonthlyApple = PurchaseManager.PayloadMonthly;
        public static readonly string DeveloperPayloadYearlyApple = PurchaseManager.PayloadYearly;
        #endregion

        #region Data
        /// <summary>
        /// File name and version number of the SQLite cache database.
        /// </summary>
        public static readonly string CacheSQLiteDbName = "RalsaTixCache.db3";
        public static readonly int CacheSQLiteDbVersion = 1;
        /// <summary>
        /// Each instance is created when ConfigValues is first used, and every caller shares it for
        /// the app's lifetime.
        /// </summary>
        public static readonly IRemoteDataAccess RemoteData = new RemoteDataAccess();
        public static readonly ICacheDataAccess CacheData = new CacheDataAccess();
        public static readonly IFirebaseDataAccess FirebaseData = new FirebaseDataAccess();
        #endregion
    }
}
