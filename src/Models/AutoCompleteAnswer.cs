/*
 * Plain data classes that mirror an autocomplete answer: a status string plus an array of
 * predictions, each with a description, place identifiers, a term list, type strings and a split
 * into main and secondary text. Property names keep snake_case, so a JSON deserializer that
 * matches by name fills them without attributes.
 */
namespace TorroRel.Models
{
    public class AutoCompleteAnswer
    {
        public Prediction[] predictions { get; set; }
        public string status { get; set; }
    }

    public class Prediction
    {
        public string description { get; set; }
        public Matched_Substrings[] matched_substrings { get; set; }
        public string place_id { get; set; }
        public string reference { get; set; }
        public Structured_Formatting structured_formatting { get; set; }
        public Term[] terms { get; set; }
        public string[] types { get; set; }
    }

    public class Structured_Formatting
    {
        public string main_text { get; set; }
        public Main_Text_Matched_Substrings[] main_text_matched_substrings { get; set; }
        public string secondary_text { get; set; }
    }

    /// <summary>
    /// Same two integers as Matched_Substrings, kept as a separate type for the nested main-text
    /// list.
    /// </summary>
    public class Main_Text_Matched_Substrings
    {
        public int length { get; set; }
        public int offset { get; set; }
    }

    public class Matched_Substrings
    {
        public int length { get; set; }
        public int offset { get; set; }
    }

    public class Term
    {
        public int offset { get; set; }
        public string value { get; set; }
    }

}
