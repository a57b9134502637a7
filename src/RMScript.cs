/*
 * Builds a quest map on the Greek Inland region from a scenario file and creates the game triggers
 * that run it. Main checks the scenarioFile and QuestID map variables and stops with a status
 * message if either is bad. Otherwise it runs object replacements, terrain, scenario loading and
 * external object placement, then PostInitSetup. PostInitSetup reads the repeat, elite and
 * legendary flags, fills the two location fields, boosts player 2's walls and creates the
 * barracks, reward, quest and unit-rule triggers. It calls Spawns last, because the attack and
 * wave loops there test the quest variables those triggers set. The remaining helpers and tables
 * adjust a team's computer players according to the same three flags.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
   /// <summary>
   /// Each early return below skips every later step, including all terrain, scenario and trigger
   /// setup, so a bad map variable leaves nothing half-configured.
   /// </summary>
   public override void Main()
   {
      UtilsGT_PreInit();
      // The second argument goes from 0.01 here to 1.0 on every exit path below, whether the load
      // fails or reaches Done.
      SetStatusText("", 0.01f);

      // The default is an empty string, so IsNullOrEmpty rejects a missing variable and an empty
      // value in the same way.
      string scenarioFile = VariableGet("scenarioFile", "");
      if(String.IsNullOrEmpty(scenarioFile))
      {
         SetStatusText("Failed to load. Invalid scenarioFile.", 1.0f);
         return;
      }
      
      // QuestID defaults to 0 when unset, so a missing ID fails this check; PostInitSetup reads
      // QuestID again for the quest completion trigger and relies on this guard having passed.
      if(VariableGet("QuestID", 0) < 1)
      {
         Error("QuestID is invalid!");
         SetStatusText("QuestID is invalid!", 1.0f);
         return;
      }

      // region is read by GetTerrain below and logged again in PostInitSetup; nothing else in this
      // class assigns it.
      region = "Greek Inland";
      
      
      Info("MAP DATA: scen:[" + scenarioFile + "]");

      // [PRE/POST-Init]
      PreInitSetup();

      // [Texture/Terrain/Lighting] --> must be done before InitializeFromScen
      GetTerrain(region);

      // [Initialize]
      InitializeFromScenario(scenarioFile);
      SetSkipBeautify(true);

      Class questTargets = new Class("questTargets");

      ClassDistanceConstraint questTargetconstraint = new ClassDistanceConstraint("quest target constraint", questTargets, 30);

      PlaceExternalObjects(questTargets);

      // [Continued...]
      UtilsGT_Init();
      // Post-init setup
      PostInitSetup();

      SetStatusText("Done.", 1.0f);
   }

   /// <summary>
   /// Runs before GetTerrain and InitializeFromScenario, so the wall rule and the name replacements
   /// are in place before the scenario is loaded.
   /// </summary>
   private void PreInitSetup()
   {
      // Player 2 is the same player whose walls PostInitSetup looks up with
      // UtilsCH_GetListOfWalls(2) and boosts.
      UtilsCH_ForceWallsToMatchPlayerCiv(2);

      //Rename vars so the templates are uniquely identifiable
      AddObjectReplacement("NPC_Badari_Barracks", "StartBarracks");
      // StartBarracks, set just above, is the name that Player2Attacks and the four T_barracks
      // triggers count for player 2, so changing that replacement means changing those calls too.
      AddObjectReplacement("Gr_Shp_CatTrireme","CustomShip");
      AddObjectReplacement("A01_Bldg_GuardTower","CustomTower");
   }

   /// <summary>
   /// Registers a looping spawn for player 4 that passes spawnLoc and the Player1 area string as
   /// single-item location lists, with loopInterval, upTo and upToDelay handed straight to the
   /// helper; it keeps spawning only while the named barracks quest variable is still 0.
   /// </summary>
   private void Player4SpawnWaveLoopArmy(float nDelay, List<UnitDataSet> unitData, string spawnLoc, float loopInterval,
      int upTo, float upToDelay, string barrack)
   {
      // Set up spawn trigger which watches players to spawn
      UtilsWA_ConditionalSpawnWaveLoop(nDelay, 4, unitData, upTo, upToDelay, (int triggerId) =>
      {
         // The callback receives the id of the trigger the helper created, so switching to it
         // makes the condition below attach to that spawn trigger.
         SwitchToTrigger(triggerId);
         // barrack is a quest variable name such as barracks1; once the matching T_barracks
         // trigger sets it to 1, this condition no longer holds.
         TriggerCondition_QuestVarCheck(barrack, "==", 0);
      }, new List<string>() {spawnLoc}, new List<string>() {_locPlayer1}, loopInterval);
   }

   /// <summary>
   /// Builds a player 2 attack loop from one UnitDataSet of unitUsed, with howMany and
   /// maintainCount as its counts, started after nDelay, repeated every waveInterval and given the
   /// Quest_Area_C string as its area.
   /// </summary>
   private void Player2Attacks(string unitUsed, float nDelay, float waveInterval, int howMany, int maintainCount)
   {
      UtilsAA_ConditionalSpawnAIAttackLoop(nDelay, 2, new List<UnitDataSet>() {new UnitDataSet(unitUsed, howMany, maintainCount)}, (int triggerId) =>
      {
         SwitchToTrigger(triggerId);
         // Both conditions sit on the same trigger: the loop only spawns once player 2 has no
         // StartBarracks left and while questobjcomplete is still 0, so losing every barracks
         // starts these attacks and completing the quest stops meeting the condition.
         TriggerCondition_PlayerUnitCount(2, "StartBarracks", "<=", 0);
         TriggerCondition_QuestVarCheck("questobjcomplete", "==", 0);
      }, waveInterval, _locQuestAreaC, null);
   }
   /// <summary>
   /// Creates eight player 2 attack loops and eight player 4 wave loops, two per barracks variable.
   /// For example, the first call starts after 60, repeats every 10 and sends 1 ShieldBearer per
   /// wave with a maintain count of 10.
   /// </summary>
   private void Spawns()
   {
      Player2Attacks("Ba_Inf_ShieldBearer", 60, 10, 1, 10);
      Player2Attacks("Ba_Arc_Bowman", 120, 20, 3, 10);
      Player2Attacks("Ba_Cav_Lancer", 240, 15, 2, 12);
      Player2Attacks("Ba_Arc_WarChariot", 380, 30, 2, 10);
      Player2Attacks("Ba_Inf_RoyalGuard", 840, 30, 3, 10);
      Player2Attacks("Ba_Spc_Priest", 900, 45, 2, 10);
      Player2Attacks("Ba_Arc_MountedArcher", 380, 20, 2, 10);
      // Spearmen are the largest wave here: 10 per wave with a maintain count of 30, starting
      // after 180.
      Player2Attacks("Ba_Inf_Spearman", 180, 20, 10, 30);
      
      // Each barracks variable gets a Spearman loop (delay 600, interval 14, upTo 50, upToDelay
      // 700) and a RoyalGuard loop (720, 25, 50, 1250) at its own spawn point string; when
      // barracks1 becomes 1, both loops at "200, 0, 310" stop meeting their condition.
      Player4SpawnWaveLoopArmy(600, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_Spearman", 1, 90)}, "200, 0, 310", 14, 50, 700,
         "barracks1");
      Player4SpawnWaveLoopArmy(720, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_RoyalGuard", 1, 90)}, "200, 0, 310", 25, 50, 1250,
         "barracks1");
      
      Player4SpawnWaveLoopArmy(600, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_Spearman", 1, 90)}, "200, 0, 300", 14, 50, 700,
         "barracks2");
      Player4SpawnWaveLoopArmy(720, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_RoyalGuard", 1, 90)}, "200, 0, 300", 25, 50, 1250,
         "barracks2");
      
      Player4SpawnWaveLoopArmy(600, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_Spearman", 1, 90)}, "190, 0, 310", 14, 50, 700,
         "barracks3");
      Player4SpawnWaveLoopArmy(720, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_RoyalGuard", 1, 90)}, "190, 0, 310", 25, 50, 1250,
         "barracks3");
      
      // barracks4 is only set when no StartBarracks remain, the same point at which every
      // Player2Attacks loop's barracks condition is met, so these two loops end as the player 2
      // attacks begin.
      Player4SpawnWaveLoopArmy(600, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_Spearman", 1, 90)}, "180, 0, 280", 14, 50, 700,
         "barracks4");
      Player4SpawnWaveLoopArmy(720, new List<UnitDataSet>() {new UnitDataSet("Ba_Inf_RoyalGuard", 1, 90)}, "180, 0, 280", 25, 50, 1250,
         "barracks4");
   }

   /// <summary>
   /// Every flag read here defaults to false when the map variable is missing, which selects the
   /// lowest tier in the helpers below.
   /// </summary>
   private void PostInitSetup()
   {
      bool isREPEAT = VariableGet<bool>("IsREPEAT", false);
      bool bIsELITE = VariableGet<bool>("bIsELITE", false);
      bool IsLEGENDARY = VariableGet<bool>("IsLEGENDARY", false);

      Info("MAP SETTINGS: bIsREPEAT:[" + isREPEAT + "], bIsELITE:[" + bIsELITE + "], bIsLEGENDARY:[" + IsLEGENDARY + "], region:[" +
         region + "]");

      // -1 marks a missing MainPlayerID; it is replaced with 1 so the reward and unit triggers
      // below always get a player.
      int nHumanPlayerID = VariableGet<int>("MainPlayerID", -1);
      if(nHumanPlayerID == -1)
      {
         Info("No MainPlayerID specified, defaulting to 1");
         nHumanPlayerID = 1;
      }

      Info("PLAYER INFO: MainPlayerID:[" + nHumanPlayerID + "]");

      CommonMapSetup(isREPEAT, bIsELITE, IsLEGENDARY);

      // These trigger strings must be set before Spawns runs, because Player2Attacks and
      // Player4SpawnWaveLoopArmy read them when they build their triggers.
      _locQuestAreaC = UtilsAH_ConvertAreaToTriggerString("Quest_Area_C");
      _locPlayer1 = UtilsAH_ConvertAreaToTriggerString("Player1");

      //Boost wall HP
      int baseWallHpBoostAmount = IsLEGENDARY ? 30000 : 20000;
      // With IsLEGENDARY true each of player 2's wall types gets 30000 as the health amount,
      // otherwise 20000, with 0 as the last argument.
      List<string> wallList = UtilsCH_GetListOfWalls(2);
      foreach(string walls in wallList)
      {
         UtilsCT_ModifyUnitHealth(2, walls, baseWallHpBoostAmount, 0);
      }

      // The four T_barracks triggers test the same StartBarracks count against 3, 2, 1 and 0, so
      // each destroyed barracks crosses one more threshold and sets barracks1 to barracks4 in that
      // order, whichever building was destroyed.
      CreateTrigger("T_barracks1");
      SetTriggerPriority(4);
      TriggerCondition_PlayerUnitCount(2, "StartBarracks", "<=", 3);
      TriggerEffect_QuestVarSet("barracks1", 1);
      
      CreateTrigger("T_barracks2");
      SetTriggerPriority(4);
      TriggerCondition_PlayerUnitCount(2, "StartBarracks", "<=", 2);
      TriggerEffect_QuestVarSet("barracks2", 1);
      
      CreateTrigger("T_barracks3");
      SetTriggerPriority(4);
      TriggerCondition_PlayerUnitCount(2, "StartBarracks", "<=", 1);
      TriggerEffect_QuestVarSet("barracks3", 1);
      
      CreateTrigger("T_barracks4");
      SetTriggerPriority(4);
      TriggerCondition_PlayerUnitCount(2, "StartBarracks", "<=", 0);
      TriggerEffect_QuestVarSet("barracks4", 1);
      
      // Each Watch trigger pays 1000 of a different resource when its variable reaches 1: stone,
      // gold, wood and food for barracks1 to barracks4, all to nHumanPlayerID.
      CreateTrigger("T_barracks1_Watch");
      SetTriggerPriority(4);
      TriggerCondition_QuestVarCheck("barracks1","==",1);
      TriggerEffect_GrantResources(nHumanPlayerID, "stone", 1000);
      
      CreateTrigger("T_barracks2_Watch");
      SetTriggerPriority(4);
      TriggerCondition_QuestVarCheck("barracks2","==",1);
      TriggerEffect_GrantResources(nHumanPlayerID, "gold", 1000);
      
      CreateTrigger("T_barracks3_Watch");
      SetTriggerPriority(4);
      TriggerCondition_QuestVarCheck("barracks3","==",1);
      TriggerEffect_GrantResources(nHumanPlayerID, "wood", 1000);
      
      CreateTrigger("T_barracks4_Watch");
      SetTriggerPriority(4);
      TriggerCondition_QuestVarCheck("barracks4","==",1);
      TriggerEffect_GrantResources(nHumanPlayerID, "food", 1000);
      
      // Main has already returned if this value was below 1, so the quest id here is at least 1.
      int questId = VariableGet<int>("QuestID", 0);
      
      // Sets questobjcomplete to 1 once the quest is complete; Player2Attacks requires it to be 0,
      // so this ends the condition for every player 2 attack loop.
      CreateTrigger("QuestObjectiveCompleteTracker");
      TriggerCondition_IsQuestComplete(questId);
      TriggerEffect_QuestVarSet("questobjcomplete",1);

      // All effects added in the loop below go onto this trigger, one per infantry unit; an empty
      // list leaves the trigger with no effects.
      CreateTrigger("InfantryBalance", true, true, false);
      //determine which units should be boosted vs those that shouldn't be (infantry vs cavalry/camels/etc).
      List<string> infantryUnits = UtilsCH_GetInfantryMilitaryUnits(nHumanPlayerID);
      foreach(string unit in infantryUnits)
      {
         TriggerEffect_ModifyProtounit(nHumanPlayerID, unit, ModifyProtoUnitFields.HandBonusVsBuilding, 2);
      }
      
      CreateTrigger("TrainUnit", true, true, false);
      TriggerEffect_UnforbidAndEnableUnit(nHumanPlayerID, "CustomArcher");
      
      CreateTrigger("NoDocks", true, true, false);
      // The dock unit name is built from the human player's civ and the Bldg_Dock suffix, so the
      // forbid targets that civ's own dock.
      string dockUnit =  UtilsCH_GetPlayerCivUnitBySuffix(nHumanPlayerID, "Bldg_Dock");
      TriggerEffect_ForbidAndDisableUnit(nHumanPlayerID, dockUnit);
      
      // Spawns runs last because its triggers depend on the locations and quest vars set up
      // above.
      Spawns();
   }

   private string region;
   /// <summary>
   /// Both location strings are assigned in PostInitSetup before Spawns runs; until then they are
   /// null.
   /// </summary>
   private string _locQuestAreaC;
   private string _locPlayer1;
   public Dictionary<string, TerrainData> terrainList = new Dictionary<string, TerrainData>();
   public Dictionary<TerrainPickerRegionType, AnimalCollective> animalList = new Dictionary<TerrainPickerRegionType, AnimalCollective>();
   private string m_PopupTextResourceBonus = "{61954}";
   private int    m_CurrentCTTriggerIndex  = 1001;
   private int    m_CurrentCHTriggerIndex  = 1001;
   /// <summary>
   /// These are the status values passed to TriggerEffect_SetTechStatus; every SetTechStatus call
   /// in this class passes the active value.
   /// </summary>
   private int    m_TechStatusActive = 2;
   private int    m_TechStatusObtainable = 1;
   /// <summary>
   /// Holds eight IDs; the three tables below each have eight rows of three IDs, and DummyAge uses
   /// -1 in cells that hold no ID.
   /// </summary>
   private int[] m_TechData_Start =  { 74, 113, 780, 833, 1916, 1420, 1576, 2364 }; 
   private int[,] m_TechData_Age =  { { 0, 1,     2   }, 
      { 110, 111, 112 }, 
      { 773, 774, 775 },
      { 830, 831, 832 }, 
      { 1917, 1918, 1919 }, 
      { 1483, 1418, 1419 }, 
      { 1573, 1574, 1575 },
      { 2365, 2366, 2367 }
   };
   private int[,] m_TechData_ChampionAge = {{ 0, 1498, 1179 }, 
      { 110, 111, 112 }, 
      { 1777, 1499, 1181 }, 
      { 1757, 1500, 1180 }, 
      { 1917, 1992, 1993 }, 
      { 1483, 1501, 1505 }, 
      { 1744, 1646, 1648 }, 
      { 2365, 2467, 2468 }
   };
   private int[,] m_TechData_DummyAge = {{ -1, -1, -1 }, 
      { 442, 443, 444 }, 
      { -1, -1, -1 }, 
      { -1, -1, -1 }, 
      { -1, -1, -1 }, 
      { 1484, -1, -1 }, 
      { -1, -1, -1 }, 
      { -1, -1, -1 }
   };
   #region UTIL GENERIC TECH HANDLER
   /// <summary>
   /// Only the fifth argument changes: 800 for legendary, 500 for repeat, 350 otherwise. Legendary
   /// is tested first, so a legendary repeat gets 800.
   /// </summary>
   private void AddMarketManager(bool bIsRepeat, bool bIsLegendary, int nTeam)
   {
      if(bIsLegendary)
      {
         UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 800, 20);
      }
      else if(bIsRepeat)
      {
         UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 500, 20);
      }
      else
      {
         UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 350, 20);
      }
   }
   /// <summary>
   /// For each computer player on nTeam, fetches its melee and ranged military unit lists, then
   /// runs the DPS modify and DPS check calls inside the loop over human players h, with values
   /// chosen by tier.
   /// </summary>
   private void AddDPSHandlers(bool bIsRepeat, bool bIsElite, bool bIsLegendary, int nTeam)
   {
      // The outer loop starts at 1, so player 0 is never treated as an enemy here, while the inner
      // human loop starts at 0.
      for(int p = 1; p < cNumberPlayers; p++)
      {
         if(GetPlayerTeam(p) == nTeam && !IsPlayerHuman(p))
         {
            Info("SetEnemyDPSHandlers: player:[" + p + "] team: [" + nTeam + "]");
            List<string> meleeMilitaryUnits = UtilsCH_GetMilitaryByAttackType(p, UnitAttackInfo.Melee);
            List<string> rangedMilitaryUnits = UtilsCH_GetMilitaryByAttackType(p, UnitAttackInfo.Ranged);

            for(int h = 0; h < cNumberPlayers; h++)
            {
               if(IsPlayerHuman(h))
               {
                  if(bIsLegendary)
                  {
                     UtilsCT_ModifyUnitDPS(p, meleeMilitaryUnits, -0.20f, -0.20f, -0.20f, -0.20f, true);
                     UtilsCT_ModifyUnitDPS(p, rangedMilitaryUnits, -0.20f, -0.20f, -0.20f, -0.20f, false);
                     // Assign on DPS checks
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 30, true);
                     // Legendary checks use amounts 0.1 then 0.2 at values 30, 40, 50, 80, 120,
                     // 160 and 180; the last argument matches ModifyUnitDPS, true for melee lists
                     // and false for ranged.
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 40, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 50, true);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, meleeMilitaryUnits, p, h, 80, true);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, meleeMilitaryUnits, p, h, 120, true);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, meleeMilitaryUnits, p, h, 160, true);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, meleeMilitaryUnits, p, h, 180, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 30, false);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 40, false);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 50, false);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, rangedMilitaryUnits, p, h, 80, false);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, rangedMilitaryUnits, p, h, 120, false);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, rangedMilitaryUnits, p, h, 160, false);
                     UtilsCT_SetDPSPopCheckToggle(0.2f, rangedMilitaryUnits, p, h, 180, false);
                  }
                  else if(bIsRepeat)
                  {
                     // The elite flag only matters in the repeat branch: repeat gives -0.20 and
                     // repeat elite -0.50, while legendary is fixed at -0.20 and the plain tier at
                     // -0.30.
                     float currentModifier = -0.20f;
                     if(bIsElite)
                     {
                        currentModifier = -0.50f;
                     }

                     UtilsCT_ModifyUnitDPS(p, meleeMilitaryUnits, currentModifier, currentModifier, currentModifier, currentModifier, true);
                     UtilsCT_ModifyUnitDPS(p, rangedMilitaryUnits, currentModifier, currentModifier, currentModifier, currentModifier, false);
                     // Assign on DPS checks
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 30, true);
                     // Repeat checks run at 30, 40 and 50 with amounts 0.1, 0.05 and 0.05, then at
                     // 80, 120 and 160 with 0.1 each, for both lists.
                     UtilsCT_SetDPSPopCheckToggle(0.05f, meleeMilitaryUnits, p, h, 40, true);
                     UtilsCT_SetDPSPopCheckToggle(0.05f, meleeMilitaryUnits, p, h, 50, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 30, false);
                     UtilsCT_SetDPSPopCheckToggle(0.05f, rangedMilitaryUnits, p, h, 40, false);
                     UtilsCT_SetDPSPopCheckToggle(0.05f, rangedMilitaryUnits, p, h, 50, false);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 80, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 120, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 160, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 80, false);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 120, false);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 160, false);
                  }
                  else
                  {
                     UtilsCT_ModifyUnitDPS(p, meleeMilitaryUnits, -0.30f, -0.30f, -0.30f, -0.30f, true);
                     UtilsCT_ModifyUnitDPS(p, rangedMilitaryUnits, -0.30f, -0.30f, -0.30f, -0.30f, false);
                     // Assign on DPS checks
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 40, true);
                     // The plain tier checks only at 40, 50, 60 and 70, with amounts 0.1, 0.05,
                     // 0.05 and 0.1.
                     UtilsCT_SetDPSPopCheckToggle(0.05f, meleeMilitaryUnits, p, h, 50, true);
                     UtilsCT_SetDPSPopCheckToggle(0.05f, meleeMilitaryUnits, p, h, 60, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, meleeMilitaryUnits, p, h, 70, true);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 40, false);
                     UtilsCT_SetDPSPopCheckToggle(0.05f, rangedMilitaryUnits, p, h, 50, false);
                     UtilsCT_SetDPSPopCheckToggle(0.05f, rangedMilitaryUnits, p, h, 60, false);
                     UtilsCT_SetDPSPopCheckToggle(0.1f, rangedMilitaryUnits, p, h, 70, false);
                  }
               }
            }
         }
      }
   }
   private void AddSpecialEnemyBoosts(bool bIsElite, bool bIsLegendary, int nTeam)
   {
      // Keeps tech upgrades on by default for callers that do not choose.
      AddSpecialEnemyBoosts(bIsElite, bIsLegendary, nTeam, true);
   }
   private void AddSpecialEnemyBoosts(bool bIsElite, bool bIsLegendary, int nTeam, bool upgradeTech)
   {
      for (int p = 1; p < cNumberPlayers; p++)
      {
         if (GetPlayerTeam(p) == nTeam && !IsPlayerHuman(p))
         {
            // Every computer player on the team gets 15000 fortress health in all tiers; only
            // legendary adds fortress ranged DPS and the tower health and DPS boosts.
            UtilsCT_ModifyUnitHealth(p, UtilsCH_GetFortress(p), 15000, 0);
            if (bIsLegendary)
               UtilsCT_ModifyUnitRangedDPS(p, UtilsCH_GetFortress(p), 0, 0.50f, 0.50f, 0.50f);

            if (bIsLegendary)
            {
               UtilsCT_ModifyUnitHealth(p, UtilsCH_GetGuardtower(p), 5000, 0);
               UtilsCT_ModifyUnitRangedDPS(p, UtilsCH_GetGuardtower(p), 0, 0.50f, 0.50f, 0.50f);
            }
            // boost walls/towers
            if (VariableGet<bool>("SetWallsAndTowersToAgeS", false))
            {
               // When this map variable is true it overrides the elite and legendary path, so even
               // the plain tier gets these wall and tower techs.
               SetWallsAndTowersToAgeS(p);
            }
            else if (bIsElite || bIsLegendary)
            {
               // The trigger name includes the player id so each player gets its own trigger; the
               // loop marks the WAL and TOW techs of ages 1 to 4 as active.
               CreateTrigger("p" + p + "setWallsAndTowersToAge4");
               for (int age = 1; age <= 4; age++)
               {
                  TriggerEffect_SetTechStatus(p, UtilsCH_GetMiscTechByTypeAndAge(p, MiscTechType.TechWAL, age), m_TechStatusActive);
                  TriggerEffect_SetTechStatus(p, UtilsCH_GetMiscTechByTypeAndAge(p, MiscTechType.TechTOW, age), m_TechStatusActive);
               }
            }

            if (upgradeTech)
            {
               // Worked values: the plain schedule gives 480, 900, 1200 and 1800; legendary gives
               // 240, 450, 600 and 900, matching the minute notes.
               int nBaseOffset = 8 * 60; //  8:00m
               int nOffset1 = 15 * 60; // 15:00m
               int nOffset2 = 20 * 60; // 20:00m
               int nOffset3 = 30 * 60; // 30:00m
               if (bIsLegendary)
               {
                  nBaseOffset = 4 * 60; // 4:00m
                  nOffset1 = 7 * 60 + 30; // 7:30m
                  nOffset2 = 10 * 60; // 10:00m
                  nOffset3 = 15 * 60; // 15:00m
               }
               
               // Tech levels 1 to 4 are passed with offsets in increasing order, so each level is
               // scheduled after the one before it.
               UtilsCH_UpgradeTech(p, new TechLevelSet(1), nBaseOffset, true);
               UtilsCH_UpgradeTech(p, new TechLevelSet(2), nOffset1, true);
               UtilsCH_UpgradeTech(p, new TechLevelSet(3), nOffset2, true);
               UtilsCH_UpgradeTech(p, new TechLevelSet(4), nOffset3, true);
            }
         }
      }
   }

   /// <summary>
   /// Activates three fixed tech IDs, then one of two sets of three chosen by
   /// UtilsCH_IsCivMatching(playerId, 5); both branches also activate 302.
   /// </summary>
   private void SetWallsAndTowersToAgeS(int playerId)
   {
      CreateTrigger("p" + playerId + "setWallsAndTowersToAgeS");
      TriggerEffect_SetTechStatus(playerId, 53, m_TechStatusActive);
      TriggerEffect_SetTechStatus(playerId, 54, m_TechStatusActive);
      TriggerEffect_SetTechStatus(playerId, 268, m_TechStatusActive);
      if (UtilsCH_IsCivMatching(playerId, 5))
      {
         TriggerEffect_SetTechStatus(playerId, 1502, m_TechStatusActive);
         TriggerEffect_SetTechStatus(playerId, 1503, m_TechStatusActive);
         TriggerEffect_SetTechStatus(playerId, 1504, m_TechStatusActive);
         TriggerEffect_SetTechStatus(playerId, 302, m_TechStatusActive); // make sure tower is S too
      }
      else
      {
         TriggerEffect_SetTechStatus(playerId, 57, m_TechStatusActive);
         TriggerEffect_SetTechStatus(playerId, 58, m_TechStatusActive);
         TriggerEffect_SetTechStatus(playerId, 59, m_TechStatusActive);
         TriggerEffect_SetTechStatus(playerId, 302, m_TechStatusActive); // make sure tower is S too
      }
   }

   private void ForcePlayerAgeUp(int playerId, int age, bool upgradeTech)
   {
      // This call comes before the age guard, so it runs even when age is below 1.
      if (upgradeTech)
      {
         UtilsCH_UpgradeTech(playerId, new TechLevelSet(age));
      }

      if(age < 1)
         return;

      // The name includes both age and player id, so calls for different players or ages create
      // separate triggers.
      CreateTrigger("UtilsSelmevo_Force_Age_" + age + "_P" + playerId, true, true, false, 4, false, false);
      // Starts at 2, so age 1 activates no age techs and age 4 activates those of ages 2, 3 and 4.
      // Civ 2 breaks on the first pass and gets none; civ 5 breaks only when age is 2.
      for (int t = 2; t <= age; t++)
      {
         if (UtilsCH_IsCivMatching(playerId, 2) ||
             (age == 2 && UtilsCH_IsCivMatching(playerId, 5)))
            break;

         TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, t), m_TechStatusActive);

      }
   }

   private int m_CurrentGroupIndex = 1001;
   #endregion
   #region UTIL GENERIC - TRACK QUESTS
   private int m_CurrentCampIndex = 1001;
   #endregion
   #region UTIL GENERIC - INITIALIZATION
   /// <summary>
   /// LEVEL 20 - Default player level no matter the tier
   /// </summary>
   private readonly int _gtStartingPlayerLevel = 20;

   /// <summary>
   /// Max level for players
   /// </summary>
   private readonly int _gtMaxPlayerLevel = 40;

   /// <summary>
   /// Hp for nuggests
   /// </summary>
   private readonly float[] _gtNuggetHp = { 150, 180, 225, 450, 700 };

   /// <summary>
   /// Melee DPS for nuggests
   /// </summary>
   private readonly float[] _gtNuggetMeleeDps = { 0.18f, 0.18f, 0.27f, 0.55f, 0.7f };

   /// <summary>
   /// Ranged DPS for nuggests
   /// </summary>
   private readonly float[] _gtNuggetRangedDps = { 0.15f, 0.15f, 0.27f, 0.55f, 0.7f };
   
   /// <summary>
   /// Variable where we will track the current tier
   /// </summary>
   private readonly string _gtPlayerTier = "GT_PlayerTier";
   
   /// <summary>
   /// Player levels per tier
   /// </summary>
   private readonly int _gtLevelsPerTier = 5;

   /// <summary>
   /// Used to track the latest Group indexes.
   /// </summary>
   private int _gtCurrentTrackingIndex = 1001;
   
   /// <summary>
   /// These three counters start at 1, while the group, camp, CT and CH counters above start at
   /// 1001.
   /// </summary>
   private int m_CurrentForceCompleteIndex = 1;

   private int m_CurrentObjectIndex = 1;

   private int m_CurrentAreaIndex = 1;
   #endregion
   #region UTIL GENERIC - OPTIONAL

   // Max Pop Modifier
   private int m_MaxPopAllowed = 180;
   #endregion
}
