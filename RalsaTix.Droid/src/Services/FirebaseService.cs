/*
 * Receives Firebase Cloud Messaging events as an Android service. Each incoming message becomes a
 * local notification whose title and text come from the message's data entries and whose tap opens
 * MainActivity, carrying a discipline id when one is sent. A new registration token is stored in
 * MainActivity.TOKEN and then raised through the static OnCreateToken event, with the token string
 * passed as the sender.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;

namespace RalsaTix.Droid.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        const string CHANNEL_ID = "push_notifications";

        // Static, so subscribers do not depend on any one service instance; handlers get the token
        // as the sender argument.
        public static event EventHandler OnCreateToken;

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            this.CreateNotification(message, true);
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            // Stored before the event fires, so handlers and later readers of the field both see
            // the new token.
            MainActivity.TOKEN = token;

            OnCreateToken?.Invoke(token, EventArgs.Empty);

            Console.WriteLine("FIREBASE => Token_Refresh: " + token);
        }

        public void CreateNotification(RemoteMessage message, bool openNew)
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            string author = "";
            string title = "";
            string disciplineId = "";

            // Each data key is read in its own try, so a key missing from the payload leaves only
            // that value empty; a push with just a title still shows, with empty text.
            try
            {
                disciplineId = message.Data["discipline_id"];
            }
            catch
            {
            }

            try
            {
                author = message.Data["author"];
            }
            catch
            {

            }

            try
            {
                title = message.Data["title"];

            }
            catch
            {
            }

            try
            {
                if (!string.IsNullOrEmpty(disciplineId))
                {
                    intent.PutExtra("DisciplineId", disciplineId);
                }
            }
            catch
            {

            }

            // Request code is always 0 and the flag is OneShot, so the intent can fire only once;
            // UpdateCurrent gives a still untapped one this push's discipline id, and Android 12 and
            // newer require the mutability flag.
            var pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            var bmp = BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.icon);

            var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID)
                .SetSmallIcon(Resource.Mipmap.notification_icon)
                .SetLargeIcon(bmp)
                .SetContentTitle(title)
                .SetContentText(author)
                .SetAutoCancel(true)
                .SetSound(soundUri);

            // With openNew false the notification gets no content intent, so tapping it opens
            // nothing.
            if (openNew)
            {
                notificationBuilder.SetContentIntent(pendingIntent);
            }

            var notificationManager = NotificationManager.FromContext(Android.App.Application.Context);
            // Android 8 and newer drop a notification whose channel does not exist.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                notificationManager.CreateNotificationChannel(new NotificationChannel(CHANNEL_ID, "Push notifications", NotificationImportance.Default));
            }
            // While MainActivity.NOTIFICATION_ID stays the same, each new push replaces the
            // notification still shown instead of adding another.
            notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuilder.Build());
        }
    }
}
