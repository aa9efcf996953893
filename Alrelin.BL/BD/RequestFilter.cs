/*
 * Holds the criteria for a vehicle-record query: plate and region masks, time range, channel,
 * direction, filter kind and owner fields. FullMask turns the user's wildcards into SQL LIKE
 * wildcards and joins the two masks.
 */
using System;

namespace Alrelin.BL.BD
{
    public class RequestFilter
    {                       
        String carno_mask;
        String region_mask;
        
        // possible restrictions
        public DateTime time_0;
        public DateTime time_k;
        public String channel;
        public int direction;

        public FilterType filterType;
        public String ownerName;
        public String division;
        public String mark;
        public String model;

        public const String anyField = "__any__";

        public String CarnoMask
        {
            get { return carno_mask; }
            set { carno_mask = value; }
        }
        public String CarnoRegionMask
        {
            get { return region_mask; }
            set { region_mask = value; }
        }
        /// <summary>
        /// Replaces * with % and ? with _. For example, plate A12* with region 7? gives A12%|7_,
        /// and an empty region gives just A12%. Null masks are reset to empty strings in the fields
        /// themselves.
        /// </summary>
        public String FullMask
        {
            get 
            {
                if (carno_mask == null)
                    carno_mask = "";
                if (region_mask == null)
                    region_mask = "";

                String _carnoMask = carno_mask.Replace("*", "%");
                _carnoMask = _carnoMask.Replace("?", "_");

                String _carnoRegMask = region_mask.Replace("*", "%");
                _carnoRegMask = _carnoRegMask.Replace("?", "_");

                if (region_mask != "")
                    return String.Format("{0}|{1}", _carnoMask, _carnoRegMask);

                return _carnoMask;
            }            
        }        
        public enum FilterType
        {            
            CarByMask,
            UnknCar,
            Uncorrect,
            CarByOwner,
            Parking,
            RequestedCarsOutParking
        }
        /// <summary>
        /// True only when a non-empty plate mask is set; the region mask plays no part.
        /// </summary>
        public Boolean Correct
        {
            get
            {
                if (carno_mask != null && carno_mask != "")
                    return true;
                else
                    return false;
            }
        }
    }
}
