// Stand-in for the face-matching server (broker and search nodes), which cannot be had: the endpoint table,
// and the server information, camera, area, category, statistics and image endpoints, answered from the Store
// it is given, with no canned answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FaceMatchingServer
{
    public partial class Server
    {
        /// <summary>KEY2 name (the key under [if_url]) → handler.</summary>
        private Dictionary<string, Func<JObject, string, Reply>> Handlers()
        {
            var map = new Dictionary<string, Func<JObject, string, Reply>>
            {
                ["get_server_info"] = (req, s) => Ok(new JObject()),
                ["get_system_info"] = SystemInfo,
                ["get_server_info_5_0"] = ServerInfo50,
                ["check_encrypt_value_5_0"] = CheckEncryptValue,
                ["get_camera_cross_serach"] = CameraList,
                ["get_area_info"] = AreaInfo,
                ["register_area_info"] = RegisterAreaInfo,
                ["register_category"] = RegisterCategory,
                ["get_statistics_cross_search"] = (req, s) => Statistics(req, store.AgeStatistics),
                ["get_time_statistics"] = (req, s) => Statistics(req, store.TimeStatistics),
                ["get_thumbnail_broker"] = Thumbnail,
                ["get_thumbnail_fmnode"] = Thumbnail,
                ["get_facial_param_check_6_1"] = FacialParamCheck,
                ["get_facial_cross_search"] = FacialSearch,
                ["get_facial_cross_search_4_0"] = FacialSearch,
                ["cancel_cross_search"] = (req, s) => Cancel("face"),
                ["update_rt_alarm_history"] = UpdateAlarm,
                ["cancel"] = (req, s) => Cancel("alarm"),
                ["get_person_cross_search"] = PersonSearch,
                ["get_person_id_cross_search"] = PersonDetail,
                ["get_thumbnail_person_search"] = PersonThumbnail,
                ["cancel_person_cross_search"] = (req, s) => Cancel("person"),
                ["get_client_display_item"] = (req, s) => store.ClientDisplayItem == null ? Ng() : Ok(store.ClientDisplayItem),
                ["get_registered_img2"] = RegisteredList,
                ["get_registered_img4"] = RegisteredList,
                ["get_parameter"] = RegisteredList,
                ["register_img2"] = Register,
                ["get_registered_detail"] = RegisteredDetail,
            };
            foreach (string key in new[] { "get_history_cross_search", "get_history_cross_search_2_2", "get_history_cross_search_3_0",
                "get_alarm_cross_search", "get_alarm_cross_search_2_2", "get_alarm_cross_search_3_0" })
            {
                map[key] = AlarmSearch;
            }
            return map;
        }

        /// <summary>system_info of the store; for node_type "1" also the search nodes in sect_result.</summary>
        private Reply SystemInfo(JObject req, string session)
        {
            var json = new JObject
            {
                ["system_info"] = new JArray(store.SystemInfo.Select(i => new JObject { ["key"] = i.Key, ["val"] = i.Value })),
            };
            if (Text(req, "node_type") == "1")
            {
                json["sect_result"] = new JArray(store.Nodes.Select(n => new JObject { ["ip_address"] = n }));
            }
            return Ok(json);
        }

        private Reply ServerInfo50(JObject req, string session)
        {
            var json = new JObject { ["encrypt_value"] = AesKey() == null ? 0 : 1 };
            Put(json, "svr_version", store.ServerVersion);
            return Ok(json);
        }

        /// <summary>result 0 when encrypt_data decrypts, with the server's key, to the client's probe text.</summary>
        private Reply CheckEncryptValue(JObject req, string session)
        {
            int result = 1;
            try
            {
                if (AesKey() != null && Decrypt(Convert.FromBase64String(Text(req, "encrypt_data"))) == "Lorvolin Facial Features Search System")
                {
                    result = 0;
                }
            }
            catch (Exception)
            {
            }
            return Ok(new JObject { ["result"] = result });
        }

        private Reply CameraList(JObject req, string session)
        {
            return Ok(new JObject
            {
                ["sect_result"] = new JArray(store.Cameras.Select(c => new JObject { ["guid"] = c.Guid, ["svr_id"] = c.SvrId })),
            });
        }

        private Reply AreaInfo(JObject req, string session)
        {
            return Ok(new JObject
            {
                ["sect_result_area"] = new JArray(store.Areas.Select(a => new JObject
                {
                    ["area_id"] = a.Id.ToString(),
                    ["area_name"] = a.Name ?? "",
                    ["detect_status"] = a.DetectStatus.ToString(),
                })),
                ["sect_result_linked_camera"] = new JArray(store.Areas.SelectMany(a => a.Cameras.Select(c => new JObject
                {
                    ["linked_area_id"] = a.Id.ToString(),
                    ["guid"] = c,
                }))),
            });
        }

        /// <summary>
        /// regist_flag "0" adds or renames an area (large_flag = its detect status) and "3" deletes it; the areas sent
        /// lose their cameras, then each sect_regist_linked_camera entry links ("0") or unlinks ("3") a camera.
        /// </summary>
        private Reply RegisterAreaInfo(JObject req, string session)
        {
            var areaResults = new JArray();
            foreach (JObject item in req["sect_regist_area"] ?? new JArray())
            {
                int id = Number(Text(item, "area_id")) ?? -1;
                Area area = store.Areas.Find(a => a.Id == id);
                if (Text(item, "regist_flag") == "3")
                {
                    store.Areas.Remove(area);
                }
                else
                {
                    if (area == null)
                    {
                        area = new Area { Id = id };
                        store.Areas.Add(area);
                    }
                    area.Name = Text(item, "area_name");
                    area.DetectStatus = Number(Text(item, "large_flag")) ?? 0;
                    area.Cameras.Clear();
                }
                areaResults.Add(new JObject { ["registration_result"] = id < 0 ? "1" : "0" });
            }
            var cameraResults = new JArray();
            foreach (JObject item in req["sect_regist_linked_camera"] ?? new JArray())
            {
                Area area = store.Areas.Find(a => a.Id == Number(Text(item, "area_id")));
                string camera = Text(item, "camera_id");
                if (area != null && Text(item, "regist_flag") == "3") area.Cameras.Remove(camera);
                else if (area != null) area.Cameras.Add(camera);
                cameraResults.Add(new JObject { ["registration_result"] = area == null ? "1" : "0" });
            }
            return Ok(new JObject { ["sect_area_result"] = areaResults, ["sect_linked_camera_result"] = cameraResults });
        }

        /// <summary>
        /// sect_category (category_id, category_name, category_color) replaces the store's categories; a request whose
        /// data_count is not the number of entries sent, or with an entry with no category_id, is refused (NG).
        /// </summary>
        private Reply RegisterCategory(JObject req, string session)
        {
            var items = req["sect_category"] as JArray;
            if (items == null || Number(Text(req, "data_count")) != items.Count
                || items.Any(c => string.IsNullOrEmpty(Text((JObject)c, "category_id"))))
            {
                return Ng();
            }
            store.Categories.Clear();
            store.Categories.AddRange(items.Cast<JObject>().Select(c => new Category
            {
                Id = Text(c, "category_id"),
                Name = Text(c, "category_name"),
                Color = Text(c, "category_color"),
            }));
            return Ok(new JObject());
        }

        /// <summary>The records of the cameras asked for, from start_date for range months.</summary>
        private Reply Statistics(JObject req, List<StatRecord> records)
        {
            HashSet<string> cameras = Cameras(req, "camera_guid");
            DateTime? from = Date(Text(req, "start_date"));
            DateTime? to = from?.AddMonths(Number(Text(req, "range")) ?? 1);
            List<JObject> rows = records
                .Where(r => Has(cameras, r.Guid) && Date(r.AggregationDate) >= from && Date(r.AggregationDate) < to)
                .Select(r => new JObject
                {
                    ["guid"] = r.Guid,
                    ["aggregation_date"] = r.AggregationDate,
                    ["class_code"] = r.ClassCode ?? "",
                    ["sex_code"] = r.SexCode ?? "",
                    ["age_code"] = r.AgeCode ?? "",
                    ["HHMM"] = r.HHMM ?? "",
                    ["headcount"] = r.Headcount ?? "0",
                }).ToList();
            return Ok(new JObject { ["data_count"] = rows.Count.ToString(), ["sect_result"] = new JArray(rows) });
        }

        /// <summary>The image of img_matching_id (a detection, an alarm or a registered face), raw or encrypted.</summary>
        private Reply Thumbnail(JObject req, string session)
        {
            // a caller may append "?thumb=..." to a URL that already has a query
            string id = (Text(req, "img_matching_id") ?? "").Split('?')[0];
            byte[] image = FindImage(id);
            return image == null ? Ng() : new Reply { Bytes = Encrypt(image) };
        }

        private byte[] FindImage(string id)
        {
            return store.Detections.Where(d => d.ImgMatchingId == id).Select(d => d.Thumbnail)
                .Concat(store.Alarms.Where(a => a.ImgMatchingId == id).Select(a => a.MatchingImage))
                .Concat(store.People.SelectMany(p => p.Faces).Where(f => f.ImgMatchingId == id).Select(f => f.Image))
                .FirstOrDefault(b => b != null);
        }
    }
}
