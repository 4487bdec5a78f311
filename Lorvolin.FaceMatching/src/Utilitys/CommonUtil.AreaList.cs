/*
 * Fetches area definitions from a remote interface by JSON POST and builds a flat list of Area
 * entities, then attaches each linked camera's GUID as a child of the area whose logical id
 * matches. The request carries only a check key, and the response status header decides whether
 * the body is parsed. A non-OK status or any exception returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

using Lorvolin.FMGenetec.Sdk.Entities;

namespace Lorvolin.FaceMatching.Utilitys
{
  public static partial class CommonUtil
  {

    /* -------------------------
       エリア一覧を取得する
       ------------------------- */
    public static List<Entity> GetAreaList(String ipAddr, string port)
    {
      List<Entity> areaList = new List<Entity>();

      try
      {

        JsonUtil jsonUtil = new JsonUtil();
        InterfaceHeader header_json = new InterfaceHeader();

        ParameterInfo.FixInitialize();
        dynamic requestParam = new Codeplex.Data.DynamicJson();

        // -- パラメータセット
        requestParam.check_key = JsonUtil.GetCheckKey();

        String requestJson = requestParam.ToString();

        var respJsond = jsonUtil.PostJson(GetInterfaceUrl(ParameterInfo.KEY2_GET_AREA_INFO, ipAddr, port), requestJson, header_json);

        // header_json is passed to PostJson and its first XStatus entry is read afterwards to
        // decide whether to parse the body.
        if ( FaceMatchingConst.RES_OK == header_json.XStatus[0] )
        {
          var respData = jsonUtil.JsonToDynamicData(respJsond);

          // -- jsonからデータ取得
          foreach (var areainfo in respData.sect_result_area)
          {

            /* エリア情報を格納する
               検知状態が 0 または 2 の場合は UnregFlag を、
               1 または 2 の場合は RegFlag を設定する */
            var area = new Area();
            area.Name = areainfo.area_name;
            // Ids may arrive as JSON strings or numbers, and both become int; a non-numeric string
            // throws and is handled by the catch below.
            area.LogicalId = areainfo.area_id is string ? int.Parse(areainfo.area_id) : (int)areainfo.area_id;
            var detectStatus = areainfo.detect_status is string ? int.Parse(areainfo.detect_status) : (int)areainfo.detect_status;
            // For example, status 2 sets both flags, 0 sets only UnregFlag, 1 sets only RegFlag,
            // and any other value sets neither.
            area.UnregFlag = detectStatus == 0 || detectStatus == 2;
            area.RegFlag = detectStatus == 1 || detectStatus == 2;

            // -- areaListにセット
            areaList.Add(area);
          }

          // Cameras are linked only after every area is in the list, so their order in the
          // response does not matter.
          foreach (var cameraInfo in respData.sect_result_linked_camera)
          {

            int linked_area_id;
            linked_area_id = cameraInfo.linked_area_id is string ? int.Parse(cameraInfo.linked_area_id) : (int)cameraInfo.linked_area_id;

            // AreaIDを見て親エリアを探し、カメラエリアを追加する
            System.Guid guid = new System.Guid(cameraInfo.guid);
            // Find returns the first match, so with duplicate area ids the camera goes under the
            // earliest one.
            var area = areaList.Find(a => (a.LogicalId == linked_area_id));
            if (area != null)
            {
              area.HierarchicalChildren.Add(guid);
            }
            else
            {
              Log("CommonUtil", Level.Information, "GetAreaInfo() no match AreaID[" + linked_area_id.ToString() + "]");
            }
          }
        }
        else
        {
          Log("CommonUtil", Level.Error, "GetAreaInfo() no response [" + header_json.XStatus[0].ToString() + "]");
        }
      }
      catch (Exception e)
      {
        Log("CommonUtil", Level.Error, e.ToString());
        // Clearing drops areas added before the failure, so a partial list is never returned.
        areaList.Clear();
      }

      return areaList;
    }

  }
}
