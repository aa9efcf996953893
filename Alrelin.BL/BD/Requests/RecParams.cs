/*
 * Holds one channel's recognition settings as public fields. The two border points can also be
 * read and written as a single comma-separated string through Borders. GetDefault builds a new
 * preset instance, and Copy duplicates every field into a new object.
 */
using System.Drawing;

namespace Alrelin.BL.BD.Requests {
    public class RecParams {
        public int channelIndex;
        public int zone_thr;
        public int car_thr;
        public int horizont_thr;
        public int vert_thr;
        public int binariz_lvl;
        public int min_pl_w;
        public int max_pl_w;
        public int carno_size_flags;
        public Point indention1;
        public Point indention2;
        public int fps;
        public int ch_id;
        public int rec_interval;

        /// <summary>
        /// The text form is "x1,y1,x2,y2". The setter parses the values in that order and ignores
        /// any parts past the fourth. On null, fewer than four parts or a non-integer part, both
        /// points are reset to Point.Empty, even if some were already assigned. Example:
        /// "15,10,15,10" gives indention1 = (15,10) and indention2 = (15,10).
        /// </summary>
        public string Borders {
            get { return string.Format("{0},{1},{2},{3}", indention1.X, indention1.Y, indention2.X, indention2.Y); }
            set {
                try {
                    string[] vals = value.Split(',');
                    indention1.X = int.Parse ( vals [ 0 ] );
                    indention1.Y = int.Parse ( vals [ 1 ] );
                    indention2.X = int.Parse ( vals [ 2 ] );
                    indention2.Y = int.Parse ( vals [ 3 ] );
                } catch {
                    indention1 = Point.Empty;
                    indention2 = Point.Empty;
                }
            }
        }

        /// <summary>
        /// Reads nothing from the current instance and returns a fresh object. The border points
        /// are set through the Borders string, so they go through the same parsing as stored
        /// values.
        /// </summary>
        public RecParams GetDefault()
        {
            return new RecParams
            {
                channelIndex = -1,
                zone_thr = 168,
                car_thr = 200,
                horizont_thr = 193,
                vert_thr = 205,
                binariz_lvl = 136,

                min_pl_w = 0,
                max_pl_w = 100,
                carno_size_flags = 3,
                Borders = "15,10,15,10",
                fps = 8,
                ch_id = 0,
                rec_interval = 0
            };
        }
        /// <summary>
        /// Point is a value type, so the copy shares no state with the source.
        /// </summary>
        public RecParams Copy()
        {
            return new RecParams
            {
                binariz_lvl = binariz_lvl,
                car_thr = car_thr,
                carno_size_flags = carno_size_flags,
                channelIndex = channelIndex,
                fps = fps,
                horizont_thr = horizont_thr,
                indention1 = indention1,
                indention2 = indention2,
                max_pl_w = max_pl_w,
                min_pl_w = min_pl_w,
                vert_thr = vert_thr,
                zone_thr = zone_thr,
                ch_id = ch_id,
                rec_interval = rec_interval
            };
        }
    }
}
