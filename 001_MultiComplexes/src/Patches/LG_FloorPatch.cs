/*
 * Replaces LG_Floor.FindExternalArea when Plugin.OVERRIDE_BASE_GENERATION is set and the current
 * complex resource set has a multi-complex datablock. From a plug on a source area it finds the
 * neighbouring cell. If that cell already belongs to a tile, the tile's geomorph is reused.
 * Otherwise, when allowed, it creates a tile, picks its altitude from the zone's altitude rules,
 * and places either the zone's custom geomorph or a tile chosen from the datablock by shape and
 * sub-complex. The plug is then linked to that geomorph, and the area it links to is returned
 * through the out parameter.
 */
using System.Linq;
using GameData;
using HarmonyLib;
using LevelGeneration;
using UnityEngine;

namespace MultiComplexes.Patches
{
    [HarmonyPatch(typeof(LG_Floor), nameof(LG_Floor.FindExternalArea))]
    public class LG_FloorPatch
    {
        /// <summary>
        /// As a Harmony prefix, returning false skips the game's method and __result becomes its
        /// return value. Returning true lets the game's method run; the out defaults on that path
        /// only satisfy C#'s definite-assignment rule.
        /// </summary>
        public static bool Prefix(LG_Floor __instance, ref bool __result, LG_Zone zone, LG_Plug plug, LG_Area sourceArea, out LG_Area area, out bool createdGeoMorph, bool allowedToAddGeomorph)
        {
            if (Plugin.OVERRIDE_BASE_GENERATION && MultiComplexResourceSetDataBlock.TryGet(Builder.ComplexResourceSetBlock, out var multiComplexDataBlock)){
                __result = FindExternalArea(__instance, multiComplexDataBlock, zone, plug, sourceArea, out area, out createdGeoMorph, allowedToAddGeomorph);
                return false;
            } else
            {
                createdGeoMorph = false;
                area = default!;
                return true;
            }
        }

        /// <summary>
        /// Returns false in three cases: no external cell exists, the cell is empty while adding a
        /// geomorph is disallowed, or the plug cannot be linked. In every false case area is left
        /// at its default.
        /// </summary>
        public static bool FindExternalArea(LG_Floor instance, MultiComplexResourceSetDataBlock datablock, LG_Zone zone, LG_Plug plug, LG_Area sourceArea, out LG_Area area, out bool createdGeoMorph, bool allowedToAddGeomorph)
        {
            LG_Factory.DEBUG_LOG(LG_Factory.LogDetailLevel.Highest, $"LG_Floor.FindExternalArea. zone: {zone.gameObject.name} sourceArea: {sourceArea.gameObject.name} plug: {plug.gameObject.name} allowedToAddGeomorph: {allowedToAddGeomorph}");

            createdGeoMorph = false;
            area = default!;

            if (!instance.GetExternalCell(plug, sourceArea, out LG_Cell? connectCell))
            {
                UnityEngine.Debug.LogError("no GetExternalCell");
                return false;
            }

            // Altitude rules apply only for non-custom plugs whose source area is not on the
            // floor's start tile. In all other cases the new tile copies the source tile's
            // altitude.
            bool forceChangeAltitude = !plug.m_isCustom && sourceArea.m_geomorph.m_tile != instance.m_startTile;

            // A non-null grouping means a tile already covers the cell, so its geomorph is reused
            // and createdGeoMorph stays false.
            LG_Tile? existingTile = connectCell!.m_grouping;

            LG_Geomorph? connectGeo;
            if (existingTile != null)
            {
                connectGeo = existingTile.m_geoRoot;
            }
            else
            {
                if (!allowedToAddGeomorph)
                    return false;

                LG_Tile newTile = instance.CreateTile(instance.GetTileShape(connectCell));

                // The chance roll is drawn for every new tile, even when forceChangeAltitude is
                // false and the value goes unused.
                float z = Builder.BuildSeedRandom.Value("LG_Floor_ProbabilityCheck");
                LG_TileAltitude altitude = sourceArea.m_geomorph.m_tile.m_altitude;
                LG_TileAltitude goodAltitude;
                if (forceChangeAltitude)
                {
                    eWantedZoneHeighs wantedZoneHeight = zone.m_settings.m_zoneData.AltitudeData.AllowedZoneAltitude;
                    // Stays false for the four modes listed directly under the switch. The other
                    // modes set it below and then jump into the shared block, where true skips the
                    // chance roll.
                    bool forceChange = false;
                    switch (zone.m_settings.m_zoneData.AltitudeData.AllowedZoneAltitude)
                    {
                        case eWantedZoneHeighs.NonLowest:
                        case eWantedZoneHeighs.ChangeStayUpperOnly:
                                case eWantedZoneHeighs.ChangeStayLowerOnly:
                        case eWantedZoneHeighs.ChangeStrictLogic:
                            // The altitude changes only if it is forced or z is below the zone's
                            // ChanceToChange. Otherwise the source altitude is kept.
                            if (forceChange || z < zone.m_settings.m_zoneData.AltitudeData.ChanceToChange)
                            {
                                float x = Builder.BuildSeedRandom.Value("LG_Floor_FindExternalArea_Altitude");
                                // The inner switch dispatches on the zone's own mode, so modes
                                // that jumped here via goto get their own pick, not NonLowest's.
                                switch (wantedZoneHeight)
                                {
                                    case eWantedZoneHeighs.NonLowest:
                                        // For NonLowest, x >= 0.5 steps down one level and any
                                        // other x steps up one. The value wraps at the ends: a
                                        // source value of 0 stepping by -1 gives -1, which becomes
                                        // AboveMid, and a result above 2 becomes BelowMid.
                                        int step = (x >= 0.5) ? (-1) : (1);
                                        int value = (int)(altitude + step);
                                        if (value < 0)
                                            value = (int)LG_TileAltitude.AboveMid;
                                        else if (value > 2)
                                            value = (int)LG_TileAltitude.BelowMid;
                                        goodAltitude = (LG_TileAltitude)value;
                                        break;
                                    case eWantedZoneHeighs.Lowest:
                                        goodAltitude = LG_TileAltitude.BelowMid;
                                        break;
                                    case eWantedZoneHeighs.Highest:
                                        goodAltitude = LG_TileAltitude.AboveMid;
                                        break;
                                    case eWantedZoneHeighs.Mid:
                                        goodAltitude = LG_TileAltitude.Mid;
                                        break;
                                    case eWantedZoneHeighs.ThisOne:
                                        // BelowMid moves to Mid; any other altitude moves to
                                        // BelowMid.
                                        goodAltitude = ((altitude == LG_TileAltitude.BelowMid) ? LG_TileAltitude.Mid : LG_TileAltitude.BelowMid);
                                        break;
                                    case eWantedZoneHeighs.MovingUp:
                                        // Mid moves to AboveMid; any other altitude moves to Mid.
                                        goodAltitude = ((altitude == LG_TileAltitude.Mid) ? LG_TileAltitude.AboveMid : LG_TileAltitude.Mid);
                                        break;
                                    case eWantedZoneHeighs.MovingDown:
                                        goodAltitude = ((altitude == LG_TileAltitude.BelowMid) ? LG_TileAltitude.AboveMid : LG_TileAltitude.BelowMid);
                                        break;
                                    case eWantedZoneHeighs.ChangeStayUpperOnly:
                                        {
                                            // Steps up one level, clamped at 2, so 1 becomes 2 and
                                            // 2 stays 2.
                                            goodAltitude = (LG_TileAltitude)Mathf.Min(2, (int)altitude + 1);
                                        }   break;
                                    case eWantedZoneHeighs.ChangeStayLowerOnly:
                                        {
                                            // Steps down one level, clamped at 0, so 1 becomes 0
                                            // and 0 stays 0.
                                            goodAltitude = (LG_TileAltitude)Mathf.Max(0, (int)altitude - 1);
                                        } break;
                                    case eWantedZoneHeighs.ChangeStrictLogic:
                                        // Even when the chance roll passes, this mode keeps the
                                        // source altitude.
                                        goodAltitude = altitude;
                                        break;
                                    default:
                                        UnityEngine.Debug.LogError("ERROR : Implement altitude pick for " + zone.m_settings.m_zoneData.AltitudeData.AllowedZoneAltitude.ToString());
                                        goodAltitude = altitude;
                                        break;
                                }
                            }
                            else
                            {
                                goodAltitude = altitude;
                            }

                            break;
                        case eWantedZoneHeighs.Lowest:
                            // Each of these modes flags whether the source altitude breaks its
                            // rule. For example, Highest with a Mid source sets forceChange, so
                            // the roll is skipped and AboveMid is chosen.
                            forceChange = altitude != 0;
                            goto case eWantedZoneHeighs.NonLowest;
                        case eWantedZoneHeighs.Highest:
                            forceChange = altitude != LG_TileAltitude.AboveMid;
                            goto case eWantedZoneHeighs.NonLowest;
                        case eWantedZoneHeighs.Mid:
                            forceChange = altitude != LG_TileAltitude.Mid;
                            goto case eWantedZoneHeighs.NonLowest;
                        case eWantedZoneHeighs.ThisOne:
                            forceChange = altitude == LG_TileAltitude.AboveMid;
                            goto case eWantedZoneHeighs.NonLowest;
                        case eWantedZoneHeighs.MovingUp:
                            forceChange = altitude == LG_TileAltitude.BelowMid;
                            goto case eWantedZoneHeighs.NonLowest;
                        case eWantedZoneHeighs.MovingDown:
                            forceChange = altitude == LG_TileAltitude.Mid;
                            goto case eWantedZoneHeighs.NonLowest;
                        default:
                            // An unknown mode is logged and enters the shared block with
                            // forceChange false. There the inner default also keeps the source
                            // altitude.
                            UnityEngine.Debug.LogError("ERROR : Implement forceChange for " + zone.m_settings.m_zoneData.AltitudeData.AllowedZoneAltitude.ToString());
                            goto case eWantedZoneHeighs.NonLowest;
                    }
                }
                else
                {
                    goodAltitude = altitude;
                }

                // The altitude must be set before placement so that the placed geomorph sits on
                // the right level.
                newTile.m_altitude = goodAltitude;


                instance.Log("FindExternalArea zone.m_allowedToChangeAltitude " + zone.ID.ToString());
                
                // The CustomGeomorphPrefab getter used here is replaced by LG_ZoneSettingsPatch
                // while the override is active. The placed instance is stored on the zone
                // settings.
                if (zone.m_settings.HasCustomGeomorphPrefab)
                {
                    zone.m_settings.CustomGeomorphInstance = LevelGeneration.LG_LevelBuilder.Current.PlaceRoot(instance, newTile, zone.m_settings.CustomGeomorphPrefab, true, plug.transform.forward, zone.m_settings.m_zoneData.SubComplex).gameObject;
                    iLG_CustomGeomorphLogic[] customLogics = zone.m_settings.CustomGeomorphInstance.GetComponentsInChildren<iLG_CustomGeomorphLogic>();
                    // Each custom-logic component is told it spawned on the floor. It then gets a
                    // build job in the Geo_AreaSetup batch and a post-culling job in the
                    // Geo_CullCheck batch.
                    for (int i = 0; i < customLogics.Length; i++)
                    {
                        customLogics[i].SpawnedOnFloor();
                        LG_Factory.InjectJob(new LG_CustomGeomorphBuildJob(customLogics[i]), LG_Factory.BatchName.Geo_AreaSetup);
                        LG_Factory.InjectJob(new LG_CustomGeomorphPostCullingJob(customLogics[i]), LG_Factory.BatchName.Geo_CullCheck);
                    }
                    // Draws a magenta debug ray from the plug along its forward direction, lasting
                    // 1000 seconds.
                    UnityEngine.Debug.DrawRay(plug.transform.position, plug.transform.forward * 10f, UnityEngine.Color.magenta, 1000f);
                }
                else
                {
                    // The datablock picks a tile prefab by the new tile's shape type and the
                    // zone's sub-complex.
                    var tile = datablock.GetGeomorphTile(newTile.m_shape.m_type, (ExtendedSubComplex)zone.m_settings.m_zoneData.SubComplex);
                    LevelGeneration.LG_LevelBuilder.Current.PlaceRoot(instance, newTile, tile);
                }

                instance.Log("FindExternalArea PlaceRoot " + newTile.m_geoRoot.name);
                LG_Factory.DEBUG_LOG(LG_Factory.LogDetailLevel.Highest, "LG_Floor.FindExternalArea. PlaceRoot: " + newTile.m_geoRoot.name);
                connectGeo = newTile.m_geoRoot;
                // The geomorph's back-reference to its tile is set before LinksAllGates runs on
                // it.
                connectGeo.m_tile = newTile;
                instance.LinksAllGates(connectGeo);

                createdGeoMorph = true;

                // The static step counter is shared across calls and increments once per created
                // geomorph, so each created geomorph gets a distinct numeric suffix.
                connectGeo.gameObject.name += "_ID_" + LG_Floor.m_geoStepID;
                LG_Floor.m_geoStepID++;
            }

            // If linking fails, false is returned, even though createdGeoMorph may already be
            // true.
            if (!connectGeo.TryLink(plug))
                return false;

            area = plug.m_linksTo;
            return true;
        }
    }
}
