/*
 * Flat JSON shape of app.cnf: SaveConfig fills it from ConfigSystem's static fields and LoadConfig
 * copies it back, so a setting persists only if it has a property here.
 */
using System;

namespace SearchEngine
{
    public class ConfigApplication
    {
        public String USER { get; set; }
        public String PASS { get; set; }
        public int IS_SCROLL { get; set; }
        public double FONT_SIZE { get; set; }
        public double EDITOR_WIDTH { get; set; }
        public double EDITOR_HEIGHT { get; set; }
        public int RESIZE_FORM { get; set; }
        public string TEXT_ALIGNMENT { get; set; }
        public string STR_CONNECTION { get; set; }
        public string EDITOR_MARGIN { get; set; }
        public string EDITOR_PADDING { get; set; }
        public int EDITOR_TIMESAVE { get; set; }
    }
}
