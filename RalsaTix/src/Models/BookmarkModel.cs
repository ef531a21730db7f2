/*
 * Holds a bookmark with the user's note and creation date, plus an optional linked discipline. It
 * can be created empty or from a JSON object, and formats its dates for display.
 */
using System;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Resources;

namespace RalsaTix.Models
{
    public class BookmarkModel
    {
        public int Id { get; set; }
        public string DisciplineId { get; set; }
        public string Note { get; set; }
        public string ImageSquare { get; set; }
        public string Title { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// The pattern gives the month name in capitals, a two-digit day and a four-digit year.
        /// Month names follow the current culture.
        /// </summary>
        public string FormattedDate => Date.ToString("MMMM dd, yyyy").ToUpper();
        public string FormattedDateText => $"{BaseSingleton<LocalizedResources>.Instance["bookmarks_on"]} {Date.ToString("MMMM dd, yyyy").ToUpper()}";
        public DisciplineModel Discipline { get; set; }

        public BookmarkModel() { }

        public BookmarkModel(JObject jsonObject)
        {
            // The id must be an integer string; otherwise int.Parse throws and no bookmark is
            // built.
            Id = int.Parse(jsonObject["id"].ToString());
            JToken _attributes = jsonObject["attributes"];
            Note = _attributes["notes"].ToString();
            // The explicit cast requires created_at to convert to a DateTime; if it is missing or
            // not convertible, the cast throws.
            Date = (DateTime)_attributes["created_at"];
        }

        public string DeleteButtonText => Resource.bookmark_delete_button;
        /// <summary>
        /// Reading this needs Discipline to be set and its MeditationDate to be parseable. A null
        /// Discipline or a bad date throws when the property is read.
        /// </summary>
        public string FormattedDisciplineDate => $"{BaseSingleton<LocalizedResources>.Instance["bookmarkdetail_disciplinedate_previouslabel_text"]} {DateTime.Parse(Discipline.MeditationDate).ToString("MM-dd-yyyy")}";
    }
}
