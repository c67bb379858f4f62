/*
 * One welcome screen step: an image path and its text.
 */
namespace TorroRel.Models
{
    public class WelcomeStep
    {
        public string ImagePath { get; set; }

        public string Text { get; set; }
    }
}
