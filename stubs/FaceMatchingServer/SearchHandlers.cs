// Stand-in for the face-matching server (broker and search nodes), which cannot be had: the face search,
// real-time alarm history and people (KnowWho) search endpoints, computed from the Store it is given, with no
// canned answers. Similarities come from the store; no face matching is done.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FaceMatchingServer
{
    public partial class Server
    {
        /// <summary>result 0, or 1 with sect_warning_info when the face search conditions cannot be searched.</summary>
        private Reply FacialParamCheck(JObject req, string session)
        {
            HashSet<string> cameras = Cameras(req, "sect");
            string kind = null, text = null;
            if (Date(Text(req, "start_date")) > Date(Text(req, "end_date")))
            {
                kind = "1";
                text = "start_date is after end_date";
            }
            else if (Number(Text(req, "age_lower_limit")) > Number(Text(req, "age_upper_limit")))
            {
                kind = "2";
                text = "age_lower_limit is above age_upper_limit";
            }
            else if (cameras != null && cameras.Any(c => !store.Cameras.Any(k => string.Equals(k.Guid, c, StringComparison.OrdinalIgnoreCase))))
            {
                kind = "3";
                text = "unknown camera";
            }
            var json = new JObject { ["result"] = kind == null ? 0 : 1 };
            if (kind != null)
            {
                json["sect_warning_info"] = new JObject { ["warning_kind"] = kind, ["warning_description"] = text };
            }
            return Ok(json);
        }

        /// <summary>
        /// Detections of the cameras, time range, sex and ages asked for; with a face image only those at or above
        /// degree_of_similarity. sort "0" orders by similarity, else newest first. 256 rows a page, one section
        /// covering the whole time range.
        /// </summary>
        private Reply FacialSearch(JObject req, string session)
        {
            Reply reply = Paged("face", req, session, 256, () =>
            {
                bool byFace = req["img_cond_1"] != null || req["img_cond_2"] != null;
                HashSet<string> cameras = Cameras(req, "sect");
                DateTime? from = Date(Text(req, "start_date")), to = Date(Text(req, "end_date"));
                string sex = Text(req, "sex");
                int? lower = Number(Text(req, "age_lower_limit")), upper = Number(Text(req, "age_upper_limit"));
                double threshold;
                double.TryParse(Text(req, "degree_of_similarity"), NumberStyles.Float, CultureInfo.InvariantCulture, out threshold);
                IEnumerable<Detection> hits = store.Detections.Where(d => Has(cameras, d.Guid) && Within(d.ShotDate, from, to)
                    && Equal(d.Sex, sex) && InAges(d.Age, lower, upper) && (!byFace || d.Similarity >= threshold));
                hits = Text(req, "sort") == "0" ? hits.OrderByDescending(d => d.Similarity) : hits.OrderByDescending(d => d.ShotDate);
                return hits.Select(d =>
                {
                    var row = new JObject
                    {
                        ["guid"] = d.Guid,
                        ["shot_date"] = Utc(d.ShotDate),
                        ["age"] = d.Age ?? "",
                        ["sex"] = d.Sex ?? "",
                        ["ethnicity"] = d.Ethnicity ?? "",
                        ["degree_of_similarity"] = byFace ? (JToken)d.Similarity : "",
                        ["img_matching_id"] = d.ImgMatchingId ?? "",
                        ["ip_address"] = Host,
                        ["thumbnail_img_binary"] = ImageUrl(d.ImgMatchingId),
                    };
                    PutFace(row, d.FaceX, d.FaceY, d.FaceW, d.FaceH);
                    return row;
                }).ToList();
            });
            if (reply.Json != null)
            {
                reply.Json["page_data_no"] = ((JArray)reply.Json["sect_result"]).Count.ToString();
                reply.Json["sect_search_info"] = new JObject
                {
                    ["data_end_flag"] = "1",
                    ["start_date"] = Text(req, "start_date") ?? "",
                    ["end_date"] = Text(req, "end_date") ?? "",
                };
            }
            return reply;
        }

        /// <summary>Age codes are decades: lower "20" keeps 20 and over, upper "30" keeps up to 39.</summary>
        private static bool InAges(string age, int? lower, int? upper)
        {
            int? years = Number(age);
            return (lower == null || years >= lower) && (upper == null || years <= upper + 9);
        }

        private static void PutFace(JObject row, string x, string y, string w, string h)
        {
            if (x == null) return;
            row["face_x"] = x;
            row["face_y"] = y ?? "";
            row["face_w"] = w ?? "";
            row["face_h"] = h ?? "";
        }

        /// <summary>
        /// The RT alarm history (and the alarm list): alarms of the cameras, time range, user, category and detect
        /// status asked for, deleted ones only with notification_status "2", newest first, 256 rows a page. Name,
        /// age, sex, remarks, category and registered image come from the registered person user_id.
        /// </summary>
        private Reply AlarmSearch(JObject req, string session)
        {
            return Paged("alarm", req, session, 256, () =>
            {
                HashSet<string> cameras = Cameras(req, "sect_uuid");
                DateTime? from = Date(Text(req, "start_date")), to = Date(Text(req, "end_date"));
                string user = Text(req, "user_id"), category = Text(req, "category_id"), detect = Text(req, "detect_status");
                bool withDeleted = Text(req, "notification_status") == "2";
                return store.Alarms
                    .Where(a => Has(cameras, a.Guid) && Within(a.EventTime, from, to)
                        && Equal(a.UserId, user)
                        && Equal(a.DetectStatus, detect)
                        && (withDeleted || a.NotificationStatus != "1"))
                    .OrderByDescending(a => a.EventTime)
                    .Select(AlarmRow)
                    .Where(row => Equal((string)row["category"], category))
                    .ToList();
            });
        }

        private JObject AlarmRow(Alarm a)
        {
            Person person = store.People.Find(p => p.MatchingListId == a.UserId);
            Face face = person == null ? null : MainFace(person);
            var row = new JObject
            {
                ["guid"] = a.Guid,
                ["event_timestamp"] = Utc(a.EventTime),
                ["degree_of_similarity"] = a.Similarity.ToString(CultureInfo.InvariantCulture),
                ["matching_img_binary"] = ImageUrl(a.ImgMatchingId),
                ["registered_img_binary"] = face == null ? "" : ImageUrl(face.ImgMatchingId),
                ["user_id"] = a.UserId ?? "",
                ["category"] = person?.Category ?? "",
                ["last_name"] = Secret(person?.LastName),
                ["first_name"] = Secret(person?.FirstName),
                ["age"] = Secret(person?.Age),
                ["sex"] = Secret(person?.Sex),
                ["remarks"] = Secret(person?.Remarks),
                ["race"] = a.Race ?? "",
                ["notification_status"] = a.NotificationStatus,
                ["detect_status"] = a.DetectStatus,
                ["img_matching_id"] = a.ImgMatchingId ?? "",
                ["server_id"] = a.ServerId,
            };
            PutFace(row, a.FaceX, a.FaceY, a.FaceW, a.FaceH);
            return row;
        }

        /// <summary>
        /// Each sect_data entry names an alarm by img_matching_id and server_id: proc_kind "1" removes it, else its
        /// notification_status is set. An alarm that is not there answers "-5" (update NG).
        /// </summary>
        private Reply UpdateAlarm(JObject req, string session)
        {
            foreach (JObject item in req["sect_data"] ?? new JArray())
            {
                Alarm alarm = store.Alarms.Find(a => a.ImgMatchingId == Text(item, "img_matching_id") && a.ServerId == Text(item, "server_id"));
                if (alarm == null) return Ng("-5");
                if (Text(item, "proc_kind") == "1") store.Alarms.Remove(alarm);
                else alarm.NotificationStatus = Text(item, "notification_status");
            }
            return Ok(new JObject());
        }

        /// <summary>
        /// People whose id, names (contained), group (one of sect_group) and gender match; with a face image the
        /// similarity of each is sent and the most similar come first. 100 rows a page.
        /// </summary>
        private Reply PersonSearch(JObject req, string session)
        {
            return Paged("person", req, session, 100, () =>
            {
                bool byFace = req["img_cond_1"] != null || req["img_cond_2"] != null;
                // each sect_group element wraps one group value
                var groups = (req["sect_group"] as JArray)?.Select(g => g is JObject ? (string)((JObject)g).Properties().First().Value : (string)g).ToList();
                string id = Text(req, "id_no"), gender = Text(req, "gender");
                IEnumerable<KnownPerson> hits = store.KnownPeople.Where(k => (id == null || k.IdNo == id)
                    && Contains(k.Name1, Text(req, "name1")) && Contains(k.Name2, Text(req, "name2")) && Contains(k.Name3, Text(req, "name3"))
                    && (groups == null || groups.Contains(k.Group)) && (gender == null || k.Gender == gender));
                if (byFace) hits = hits.OrderByDescending(k => k.Similarity);
                return hits.Select((k, i) => new JObject
                {
                    ["data_no"] = (i + 1).ToString(),
                    ["ip_address"] = Host,
                    ["similarity"] = byFace ? k.Similarity.ToString(CultureInfo.InvariantCulture) : "0",
                    ["id_no"] = k.IdNo ?? "",
                    ["name1"] = Secret(k.Name1),
                    ["name2"] = Secret(k.Name2),
                    ["name3"] = Secret(k.Name3),
                    ["group"] = Secret(k.Group),
                    ["gender"] = Secret(k.Gender),
                }).ToList();
            });
        }

        private static bool Contains(string value, string part)
        {
            return part == null || (value ?? "").Contains(part);
        }

        /// <summary>d1 ... d13 of the person id_no.</summary>
        private Reply PersonDetail(JObject req, string session)
        {
            KnownPerson person = store.KnownPeople.Find(k => k.IdNo == Text(req, "id_no"));
            if (person == null) return Ng();
            var json = new JObject();
            for (int i = 0; i < 13; i++)
            {
                json["d" + (i + 1)] = Secret(person.Details[i]);
            }
            return Ok(json);
        }

        /// <summary>The image of the person id_no of the search search_info_id.</summary>
        private Reply PersonThumbnail(JObject req, string session)
        {
            Search search;
            KnownPerson person = store.KnownPeople.Find(k => k.IdNo == Text(req, "id_no"));
            if (!searches.TryGetValue(Text(req, "search_info_id") ?? "", out search) || search.Kind != "person" || person?.Image == null)
            {
                return Ng();
            }
            return new Reply { Bytes = Encrypt(person.Image) };
        }
    }
}
