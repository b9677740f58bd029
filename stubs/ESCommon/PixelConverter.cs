// Stand-in for the outside ESCommon library: only the PixelConverter members TalraBex calls.
namespace ESCommon
{
    /// <summary>
    /// Converts a length in pixels at a given resolution to twips (1/1440 inch) or inches.
    /// </summary>
    public class PixelConverter
    {
        private readonly int dpi;

        public PixelConverter(int dpi)
        {
            this.dpi = dpi;
        }

        public int ToTwips(int pixels)
        {
            return (int)((long)pixels * 1440 / dpi);
        }

        public float ToInches(int pixels)
        {
            return pixels / (float)dpi;
        }
    }
}
