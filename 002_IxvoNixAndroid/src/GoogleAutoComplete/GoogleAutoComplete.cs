/*
 * Plain data classes shaped like the JSON of Google's geocoding and place-autocomplete responses.
 * GeoCodeJSONClass holds a status plus results with address parts and geometry;
 * GoogleMapPlaceClass holds a status plus predictions for typed text. Property names copy the
 * lower-case, underscore JSON keys, so a serializer that matches by name fills them without
 * attributes.
 */
using System.Collections.Generic;

namespace GoogleAutoComplete
{
    public class AddressComponent
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public List<string> types { get; set; }
    }

    /// <summary>
    /// Northeast and Southwest are the corners of Bounds, and Northeast2 and Southwest2 have the
    /// same shape for Viewport. Each pair of corners outlines a rectangle by latitude and
    /// longitude.
    /// </summary>
    public class Northeast
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Southwest
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Bounds
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }

    /// <summary>
    /// The point coordinate of a result, as opposed to the rectangles in Bounds and Viewport.
    /// </summary>
    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Northeast2
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Southwest2
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Viewport
    {
        public Northeast2 northeast { get; set; }
        public Southwest2 southwest { get; set; }
    }

    public class Geometry
    {
        public Bounds bounds { get; set; }
        public Location location { get; set; }
        public string location_type { get; set; }
        public Viewport viewport { get; set; }
    }

    public class Result
    {
        public List<AddressComponent> address_components { get; set; }
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
        public string place_id { get; set; }
        public List<string> types { get; set; }
    }

    public class GeoCodeJSONClass
    {
        public List<Result> results { get; set; }
        public string status { get; set; }
    }

    public class Prediction
    {
        public string description { get; set; }
        public string id { get; set; }
        public List<MatchedSubstring> matched_substrings { get; set; }
        public string place_id { get; set; }
        public string reference { get; set; }
        public List<Term> terms { get; set; }
        public List<string> types { get; set; }
    }

    public class GoogleMapPlaceClass
    {
        public List<Prediction> predictions { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// Marks where the user's input matches inside Prediction.description; offset 0 with length 4
    /// covers its first four characters.
    /// </summary>
    public class MatchedSubstring
    {
        public int length { get; set; }
        public int offset { get; set; }
    }

    /// <summary>
    /// Offset is where value begins in the description. For "Main St, Springfield", the second term
    /// starts at offset 9.
    /// </summary>
    public class Term
    {
        public int offset { get; set; }
        public string value { get; set; }
    }
}
