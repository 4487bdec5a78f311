/*
 * Looks up Genetec camera entities and switches the active monitor to a page, both keyed by a GUID
 * string. Each method catches every exception and rethrows it wrapped in FaceMatchingException,
 * and returns null when nothing matches.
 */
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workspace.Pages;
using System;

namespace Lorvolin.FaceMatching.Utilitys
{
    /// <summary>
    /// Genetec テーマ用共通処理。
    /// </summary>
    public static class GenetecSdkUtil
    {
        /// <summary>
        /// エンティティ取得。
        /// </summary>
        /// <param name="sdk">Genetec.Sdk.Engine。</param>
        /// <param name="targetGuid">ターゲットエンティティのGUID文字列。</param>
        /// <returns>取得できたエンティティを返す。</returns>
        public static Entity GetCameraEntity(IEngine sdk, string targetGuid)
        {
            Entity targetEntity = null;
            try
            {
                // SystemConfigurationの子要素にターゲットのエンティティがないかパターン①
                Entity systemConfiguration = sdk.GetEntity(SdkGuids.SystemConfiguration);
                foreach (Guid childGuid in systemConfiguration.HierarchicalChildren)
                {
                    // The match is an exact, case-sensitive comparison against the Guid's default
                    // string form, so the caller's string must use that same formatting.
                    if (targetGuid == childGuid.ToString())
                    {
                        Entity getEntity = sdk.GetEntity(childGuid);
                        if (getEntity.EntityType == EntityType.Camera)
                        {
                            // カメラのエンティティを取得した場合はループを抜ける
                            targetEntity = getEntity;
                            break;
                        }
                        // The first matching child ends the scan even when it is not a camera,
                        // leaving the result null for the second lookup to fill.
                        break;
                    }
                }

                // SystemConfigurationの子要素からターゲットのエンティティがみつからなかった場合パターン②
                Entity ct = sdk.GetEntity(new Guid(targetGuid.PadLeft(36, '0')));
                if (ct != null)
                {
                    // Only a camera replaces the earlier result, so a non-camera here keeps
                    // whatever the first loop found.
                    if (ct.EntityType == EntityType.Camera)
                    {
                        // エンティティ取得できた場合
                        targetEntity = ct;
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors, a null targetGuid and SDK failures all reach callers as
                // FaceMatchingException.
                throw new FaceMatchingException(ex);
            }
            return targetEntity;
        }

        /// <summary>
        /// ページ移動。
        /// </summary>
        /// <param name="workspace">Genetec.Sdk.Workspace.Workspace。</param>
        /// <param name="targetGuid">ターゲットエンティティのGUID文字列。</param>
        /// <returns>ターゲットのページを返す。</returns>
        public static Page MoveTargetPage(Genetec.Sdk.Workspace.Workspace workspace, string targetGuid)
        {
            Page targetPage = null;
            
            try
            {
                Genetec.Sdk.Workspace.Monitors.Monitor monitor = workspace.ActiveMonitor;
                Genetec.Sdk.Workspace.Pages.PageCollection pageCollection = workspace.ActiveMonitor.Pages;
                foreach (var page in pageCollection)
                {
                    // Pages are matched by their type's string form rather than by a page instance
                    // id.
                    if (targetGuid == page.Type.ToString())
                    {
                        // Assigning ActivePage switches the monitor's display, and only the first
                        // matching page is activated.
                        workspace.ActiveMonitor.ActivePage = page;
                        targetPage = page;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaceMatchingException(ex);
            }
            // Null means no page on the active monitor had a matching type, and the active page is
            // then left unchanged.
            return targetPage;
        }
    }
}
