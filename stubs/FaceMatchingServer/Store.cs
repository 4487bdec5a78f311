// Stand-in for the face-matching server (broker and search nodes), which cannot be had: the data it
// answers from. A test or a try fills it; the server computes every reply from it, with no canned answers.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FaceMatchingServer
{
    /// <summary>What the server holds. Dates are UTC. Codes (sex, status ...) are the strings the protocol uses.</summary>
    public class Store
    {
        /// <summary>Sent in X-IFVersion ("6.1" → 601 on the client).</summary>
        public string InterfaceVersion { get; set; } = "6.1";
        /// <summary>svr_version of get_server_info_5_0, "model Vn.nn"; left out when null.</summary>
        public string ServerVersion { get; set; }
        /// <summary>The server's encryption key; null or empty = no encryption (encrypt_value 0). The AES key is its MD5 in hex.</summary>
        public string EncryptionKey { get; set; }
        /// <summary>system_info entries, e.g. unregist.detection, face.person-search, rtalarm.maxregist.</summary>
        public Dictionary<string, string> SystemInfo { get; } = new Dictionary<string, string>();
        /// <summary>FM search node addresses ("host:port"), answered for node_type "1".</summary>
        public List<string> Nodes { get; } = new List<string>();
        public List<Camera> Cameras { get; } = new List<Camera>();
        public List<Area> Areas { get; } = new List<Area>();
        /// <summary>The categories the client last synced (register_category).</summary>
        public List<Category> Categories { get; } = new List<Category>();
        public List<Detection> Detections { get; } = new List<Detection>();
        public List<Alarm> Alarms { get; } = new List<Alarm>();
        /// <summary>Registered people (the matching list).</summary>
        public List<Person> People { get; } = new List<Person>();
        public List<StatRecord> AgeStatistics { get; } = new List<StatRecord>();
        public List<StatRecord> TimeStatistics { get; } = new List<StatRecord>();
        /// <summary>The people-search (KnowWho) records.</summary>
        public List<KnownPerson> KnownPeople { get; } = new List<KnownPerson>();
        /// <summary>The reply of get_client_display_item (result_list_item, filter_item, detail_item).</summary>
        public JObject ClientDisplayItem { get; set; }
        /// <summary>Every request received, in order.</summary>
        public List<ReceivedRequest> Requests { get; } = new List<ReceivedRequest>();

        internal readonly Dictionary<string, string[]> Forced = new Dictionary<string, string[]>();

        /// <summary>
        /// Makes the endpoint (its KEY2 name) answer X-Status <paramref name="status"/> ("-1" NG, "-4" long search,
        /// "-5" update NG, "-9" busy) with an empty body and, when given, X-Error-Code. A long search is answered
        /// only while the request's continue_flag is not "1". A null status lifts it.
        /// </summary>
        public void Force(string key2, string status, string errorCode = null)
        {
            lock (this)
            {
                if (status == null) Forced.Remove(key2);
                else Forced[key2] = new[] { status, errorCode };
            }
        }
    }

    public class ReceivedRequest
    {
        public string Key { get; set; }
        public string SessionId { get; set; }
        public JObject Body { get; set; }
    }

    public class Camera
    {
        public string Guid { get; set; }
        public string SvrId { get; set; } = "1";
    }

    public class Area
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>0 unregistered, 1 registered, 2 both.</summary>
        public int DetectStatus { get; set; }
        public List<string> Cameras { get; } = new List<string>();
    }

    public class Category
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>The colour as the client keeps it (an ARGB number as text).</summary>
        public string Color { get; set; }
    }

    /// <summary>One face detected by a camera (a face-search hit).</summary>
    public class Detection
    {
        public string Guid { get; set; }
        public DateTime ShotDate { get; set; }
        public string Age { get; set; }
        public string Sex { get; set; }
        public string Ethnicity { get; set; }
        /// <summary>Similarity to the searched face, answered when the search has a face image.</summary>
        public double Similarity { get; set; }
        public string ImgMatchingId { get; set; }
        public byte[] Thumbnail { get; set; }
        public string FaceX { get; set; }
        public string FaceY { get; set; }
        public string FaceW { get; set; }
        public string FaceH { get; set; }
    }

    /// <summary>One real-time alarm: a detected face matched to the registered person UserId.</summary>
    public class Alarm
    {
        public string Guid { get; set; }
        public DateTime EventTime { get; set; }
        public double Similarity { get; set; }
        public string UserId { get; set; }
        public string Race { get; set; }
        /// <summary>"1" = deleted.</summary>
        public string NotificationStatus { get; set; } = "0";
        public string DetectStatus { get; set; } = "0";
        public string ImgMatchingId { get; set; }
        public string ServerId { get; set; } = "1";
        public byte[] MatchingImage { get; set; }
        public string FaceX { get; set; }
        public string FaceY { get; set; }
        public string FaceW { get; set; }
        public string FaceH { get; set; }
    }

    public class Person
    {
        public string MatchingListId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Age { get; set; }
        public string Sex { get; set; }
        public string Remarks { get; set; }
        public string Category { get; set; } = "0";
        /// <summary>"0" = matching on.</summary>
        public string MatchingStatus { get; set; } = "0";
        /// <summary>"0" = displayed.</summary>
        public string DisplayStatus { get; set; } = "0";
        public string Threshold { get; set; }
        public string ExpireDate { get; set; }
        public string DeleteTypeFlg { get; set; }
        public DateTime RegistrationDate { get; set; }
        public List<int> AreaIds { get; set; } = new List<int>();
        public List<Face> Faces { get; set; } = new List<Face>();
    }

    public class Face
    {
        public string ImgMatchingId { get; set; }
        /// <summary>face_image_id; the lowest is the main face.</summary>
        public string ImgId { get; set; }
        public byte[] Image { get; set; }
        public string RightX { get; set; }
        public string RightY { get; set; }
        public string LeftX { get; set; }
        public string LeftY { get; set; }
    }

    /// <summary>One aggregated statistics row (age/gender or waiting time) of a camera.</summary>
    public class StatRecord
    {
        public string Guid { get; set; }
        public string AggregationDate { get; set; }
        public string ClassCode { get; set; }
        public string SexCode { get; set; }
        public string AgeCode { get; set; }
        public string HHMM { get; set; }
        public string Headcount { get; set; }
    }

    public class KnownPerson
    {
        public string IdNo { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public string Group { get; set; }
        public string Gender { get; set; }
        public double Similarity { get; set; }
        public byte[] Image { get; set; }
        /// <summary>d1 ... d13 of the details.</summary>
        public string[] Details { get; } = new string[13];
    }
}
