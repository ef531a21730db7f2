using System;

namespace RalsaTix.Library.Interfaces
{
    /// <summary>
    /// The picture's JPEG bytes reach onResult as its sender, or null on failure.
    /// </summary>
    public interface IPictureService
    {
        void TakePhoto(EventHandler onResult);
        void ChoosePhotoFromGallery(EventHandler onResult);
    }
}
