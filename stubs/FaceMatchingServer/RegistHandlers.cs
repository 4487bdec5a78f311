// Stand-in for the face-matching server (broker and search nodes), which cannot be had: the registered-person
// (matching list) endpoints, which list, store and describe registrations in the Store it is given, with no
// canned answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FaceMatchingServer
{
    public partial class Server
    {
        private static Face MainFace(Person person)
        {
            return person.Faces.OrderBy(f => Number(f.ImgId) ?? int.MaxValue).FirstOrDefault();
        }

        /// <summary>
        /// data_count = the registered people that match the conditions (last_name or first_name, remarks contained;
        /// sex, matching_status, category equal; age_min..age_max; area among the person's areas). kind "1" and "4"
        /// also list them, 100 rows from the offset page; other kinds (probe "2", count "3") send the count only.
        /// </summary>
        private Reply RegisteredList(JObject req, string session)
        {
            int? ageMin = Number(Text(req, "age_min")), ageMax = Number(Text(req, "age_max")), area = Number(Text(req, "area"));
            string lastName = Text(req, "last_name"), firstName = Text(req, "first_name");
            List<Person> people = store.People.Where(p => (lastName == null && firstName == null
                    || lastName != null && Contains(p.LastName, lastName) || firstName != null && Contains(p.FirstName, firstName))
                && Contains(p.Remarks, Text(req, "remarks"))
                && Equal(p.Sex, Text(req, "sex")) && Equal(p.MatchingStatus, Text(req, "matching_status"))
                && Equal(p.Category, Text(req, "category")) && (area == null || p.AreaIds.Contains(area.Value))
                && (ageMin == null || Number(p.Age) >= ageMin) && (ageMax == null || Number(p.Age) <= ageMax)).ToList();
            var json = new JObject { ["data_count"] = people.Count.ToString() };
            string kind = Text(req, "kind");
            if (kind == "1" || kind == "4")
            {
                json["sect_result"] = new JArray(people.Skip(Number(Text(req, "page")) ?? 0).Take(100).Select(p =>
                {
                    Face face = MainFace(p);
                    var row = PersonFields(p);
                    row["rt_alarm_matching_info_id"] = p.MatchingListId;
                    row["user_id"] = p.MatchingListId;
                    row["img_matching_id"] = face?.ImgMatchingId ?? "";
                    row["registered_img_binary"] = face == null ? "" : ImageUrl(face.ImgMatchingId);
                    row["registration_date"] = Utc(p.RegistrationDate);
                    return row;
                }));
            }
            return Ok(json);
        }

        private static bool Equal(string value, string wanted)
        {
            return string.IsNullOrEmpty(wanted) || value == wanted;
        }

        private JObject PersonFields(Person p)
        {
            return new JObject
            {
                ["last_name"] = Secret(p.LastName),
                ["first_name"] = Secret(p.FirstName),
                ["age"] = Secret(p.Age),
                ["sex"] = Secret(p.Sex),
                ["remarks"] = Secret(p.Remarks),
                ["category"] = p.Category ?? "",
                ["threshold"] = p.Threshold ?? "",
                ["matching_status"] = p.MatchingStatus ?? "",
                ["display_status"] = p.DisplayStatus ?? "",
                ["expire_date"] = p.ExpireDate ?? "",
                ["delete_type_flg"] = p.DeleteTypeFlg ?? "",
                ["area_group"] = new JArray(p.AreaIds.Select(a => new JObject { ["area_id"] = a.ToString() })),
            };
        }

        /// <summary>
        /// Each sect_regist entry names a person by matching_list_id: registration_status "3" deletes it, "1" updates
        /// its attributes (an unknown person answers "-5"), others register it (new or again). faces, when sent,
        /// replace the person's faces; a face with no face_image takes the image already held for its
        /// img_matching_id. sect_result gives each person's id and registration date.
        /// </summary>
        private Reply Register(JObject req, string session)
        {
            var results = new JArray();
            foreach (JObject item in req["sect_regist"] ?? new JArray())
            {
                string id = Text(item, "matching_list_id");
                string status = Text(item, "registration_status");
                Person person = store.People.Find(p => p.MatchingListId == id);
                if (status == "3")
                {
                    store.People.Remove(person);
                    results.Add(new JObject { ["rt_alarm_matching_info_id"] = id ?? "" });
                    continue;
                }
                if (person == null && status == "1") return Ng("-5");
                if (person == null)
                {
                    person = new Person { MatchingListId = id, RegistrationDate = DateTime.UtcNow };
                    store.People.Add(person);
                }
                person.LastName = Text(item, "last_name") ?? person.LastName;
                person.FirstName = Text(item, "first_name") ?? person.FirstName;
                person.Age = Text(item, "age") ?? person.Age;
                person.Sex = Text(item, "sex") ?? person.Sex;
                person.Remarks = Text(item, "remarks") ?? person.Remarks;
                person.Category = Text(item, "category") ?? person.Category;
                person.MatchingStatus = Text(item, "matching_status") ?? person.MatchingStatus;
                person.DisplayStatus = Text(item, "display_status") ?? person.DisplayStatus;
                person.Threshold = Text(item, "sensitivity") ?? person.Threshold;
                person.ExpireDate = Text(item, "expire_date") ?? person.ExpireDate;
                person.DeleteTypeFlg = Text(item, "delete_type_flg") ?? person.DeleteTypeFlg;
                var areas = item["area_group"] as JArray;
                if (areas != null)
                {
                    person.AreaIds = areas.Select(a => Number(a is JObject ? Text((JObject)a, "area_id") : (string)a) ?? -1).ToList();
                }
                var faces = item["faces"] as JArray;
                if (faces != null)
                {
                    person.Faces = faces.Cast<JObject>().Select(f => new Face
                    {
                        ImgMatchingId = Text(f, "img_matching_id"),
                        ImgId = Text(f, "face_image_id"),
                        Image = string.IsNullOrEmpty(Text(f, "face_image"))
                            ? FindImage(Text(f, "img_matching_id")) : Convert.FromBase64String(Text(f, "face_image")),
                        RightX = Text(f, "estimated_right_eye_x"),
                        RightY = Text(f, "estimated_right_eye_y"),
                        LeftX = Text(f, "estimated_left_eye_x"),
                        LeftY = Text(f, "estimated_left_eye_y"),
                    }).ToList();
                }
                results.Add(new JObject
                {
                    ["rt_alarm_matching_info_id"] = id ?? "",
                    ["registration_date"] = Utc(person.RegistrationDate),
                });
            }
            return Ok(new JObject { ["data_count"] = results.Count.ToString(), ["sect_result"] = results });
        }

        /// <summary>The person rt_alarm_matching_info_id with one sect_result row per face; data_count (a number) = faces.</summary>
        private Reply RegisteredDetail(JObject req, string session)
        {
            Person person = store.People.Find(p => p.MatchingListId == Text(req, "rt_alarm_matching_info_id"));
            if (person == null) return Ng();
            JObject json = PersonFields(person);
            json["data_count"] = person.Faces.Count;
            json["matching_list_id"] = person.MatchingListId;
            json["sect_result"] = new JArray(person.Faces.Select(f => new JObject
            {
                ["img_id"] = f.ImgId ?? "",
                ["registered_img_binary"] = ImageUrl(f.ImgMatchingId),
                ["rt_alarm_matching_info_id"] = f.ImgMatchingId ?? "",
                ["right_x"] = f.RightX ?? "",
                ["right_y"] = f.RightY ?? "",
                ["left_x"] = f.LeftX ?? "",
                ["left_y"] = f.LeftY ?? "",
                ["expire_date"] = person.ExpireDate ?? "",
                ["delete_type_flg"] = person.DeleteTypeFlg ?? "",
                ["area_group"] = json["area_group"].DeepClone(),
            }));
            return Ok(json);
        }
    }
}
