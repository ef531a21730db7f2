using System;
using Android.App;
using Android.Content;
using Android.OS;
using RalsaTix.Support;
using Xamarin.Forms.Platform.Android;

namespace RalsaTix.Droid
{
    [Activity(Label = "RalsaTix", Icon = "@mipmap/icon", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        // Set by FirebaseService.OnNewToken; TokenService hands it out.
        public static string TOKEN;
        public const int NOTIFICATION_ID = 100;

        /// <summary>
        /// The running activity; PictureService starts the camera and the gallery from it.
        /// </summary>
        public static MainActivity Context { get; private set; }

        public event Action<int, Result, Intent> ActivityResult;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Context = this;

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // A tapped notification carries the discipline to open.
            string disciplineId = Intent.GetStringExtra("DisciplineId");
            LoadApplication(new App(disciplineId == null ? null : new PageArgs { DisciplineId = disciplineId }));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            ActivityResult?.Invoke(requestCode, resultCode, data);
        }
    }
}
