/*
 * Models a daily discipline from a JSON object: its theme, body, prayer, images, comment count,
 * meditation date and first scripture reference. The constructor reads the required fields first,
 * so a missing one throws. It then reads the scripture part inside a try block, so the model still
 * builds without it. The date text properties parse the stored MeditationDate string again on each
 * read. They return an empty string when that date is missing or cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Resources;

namespace RalsaTix.Models
{
    public class DisciplineModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public string ImageSquare { get; set; }
        public string ImageCredit { get; set; }
        public string ImageCreditUrl { get; set; }
        public string Prayer { get; set; }
        public string Body { get; set; }
        public bool IsFavorite { get; set; }
        public string MeditationDate { get; set; }
        public List<string> ReadingVerseIds { get; set; }
        public string ScriptureReference { get; set; }
        public string ScriptureFullText { get; set; }
        public string FormattedTitle => Title;
        public string FormattedBody => Body;
        public string FormattedPrayer => Prayer;

        /// <summary>
        /// The result is weekday, a hyphen, then MM/dd/yyyy. The text is lower-cased before
        /// ToTitleCase because ToTitleCase leaves all-capital words unchanged; this way the weekday
        /// ends up with one leading capital.
        /// </summary>
        public string MeditationDateText
        {
            get
            {
                string _time = string.Empty;
                if (!string.IsNullOrEmpty(MeditationDate))
                {
                    // A parse failure is swallowed, so an unparseable date yields an empty string
                    // rather than an exception.
                    try { _time = DateTime.Parse(MeditationDate).ToString("dddd - MM/dd/yyyy"); } catch { }
                }
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(_time.ToLower());
            }
        }
        /// <summary>
        /// Uses the same parsing as MeditationDateText but keeps only the numeric date, so
        /// title-casing has no visible effect on the digits and slashes.
        /// </summary>
        public string MeditationDateSmallText
        {
            get
            {
                string _time = string.Empty;
                if (!string.IsNullOrEmpty(MeditationDate))
                {
                    try { _time = DateTime.Parse(MeditationDate).ToString("MM/dd/yyyy"); } catch { }
                }
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(_time.ToLower());
            }
        }
        public ScriptureModel Scripture { get; set; }
        public int CommentsCount { get; set; }

        public string ReadingReferenceFormattedText => $"{BaseSingleton<LocalizedResources>.Instance["discipline_read"]} {ScriptureReference}";

        public DisciplineModel() { }
        public DisciplineModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();
            JToken _attributes = jsonObject["attributes"];
            // These fields are all required: image.url, image.versions.square, image_credit,
            // image_original_source_url, theme, prayer, body, meditation_date and comments_count.
            // A missing one throws out of the constructor.
            Image = _attributes["image"]["url"].ToString();
            ImageSquare = _attributes["image"]["versions"]["square"].ToString();
            if (ImageSquare == null) ImageSquare = Image;
            ImageCredit = _attributes["image_credit"].ToString();
            ImageCreditUrl = _attributes["image_original_source_url"].ToString();
            Title = _attributes["theme"].ToString();
            Prayer = _attributes["prayer"].ToString();
            Body = _attributes["body"].ToString();
            MeditationDate = _attributes["meditation_date"].ToString();
            // comments_count must be an integer string, or int.Parse throws.
            CommentsCount = int.Parse(_attributes["comments_count"].ToString());
            // Only the first entry of scripture_references is used. The fields are set in order,
            // so a failure partway keeps the earlier values and leaves the later ones null; a
            // missing or empty array leaves all three null.
            try
            {
                ScriptureReference = ((JArray)_attributes["scripture_references"])[0]["scripture_reference"].ToString();
                ScriptureFullText = ((JArray)_attributes["scripture_references"])[0]["full_text"].ToString();
                JArray _bibleVerseids = (_attributes["scripture_references"] as JArray)[0]["bible_verse_ids"] as JArray;
                // Turns the JArray back into JSON text and deserializes it, which yields a plain
                // List<string>.
                ReadingVerseIds = JsonConvert.DeserializeObject<List<string>>(_bibleVerseids.ToString());
            }
            catch { }
        }
    }
}
