/*
 * Helpers of the map script that turn civilization-relative names and a few numbers into recorded
 * triggers. Civ helpers build names from the player's civ prefix, an underscore and a suffix, and
 * filter the proto unit list by that start. Trigger helpers first create a trigger, then add
 * conditions and effects, which attach to the trigger last created or switched to, so a caller can
 * keep appending to the trigger a helper leaves current. Three counters give triggers, groups and
 * quest variables distinct numbered names. UtilsGT_PreInit stores a tier variable that
 * UtilsGT_Init reads, so PreInit must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public enum UnitAttackInfo { Melee, Ranged }

/// <summary>
/// UtilsCH_GetMiscTechByTypeAndAge puts the member name into the tech name it looks up, so renaming
/// a member changes which tech is found.
/// </summary>
public enum MiscTechType { TechWAL, TechTOW }

public class TechLevelSet
{
   public readonly int Level;

   public TechLevelSet(int nLevel)
   {
      Level = nLevel;
   }
}

/// <summary>
/// Count is spawned at each spawn location per wave; MaintainCount caps spawning through a
/// unit-count condition on the loop trigger.
/// </summary>
public class UnitDataSet
{
   public readonly string Unit;
   public readonly int Count;
   public readonly int MaintainCount;

   public UnitDataSet(string unit, int nCount, int nMaintainCount)
   {
      Unit = unit;
      Count = nCount;
      MaintainCount = nMaintainCount;
   }
}

public partial class RMScript
{
   /// <summary>
   /// Each human-free team gets one set of handlers. With the example's players, the teams of
   /// players 1 to 4 are 1, 3, 1 and 3: team 1 holds human player 1 and is skipped, and team 3 gets
   /// the three calls once.
   /// </summary>
   private void CommonMapSetup(bool bIsRepeat, bool bIsElite, bool bIsLegendary)
   {
      // Player 0 is nature and on no side. A team with no human player on it is an enemy team.
      List<int> players = Enumerable.Range(1, cNumberPlayers - 1).ToList();
      foreach(int nTeam in players.Select(GetPlayerTeam).Distinct())
      {
         if(!players.Any(p => GetPlayerTeam(p) == nTeam && IsPlayerHuman(p)))
         {
            AddMarketManager(bIsRepeat, bIsLegendary, nTeam);
            AddDPSHandlers(bIsRepeat, bIsElite, bIsLegendary, nTeam);
            AddSpecialEnemyBoosts(bIsElite, bIsLegendary, nTeam);
         }
      }
   }

   #region UTIL GENERIC - CIV HELPER
   /// <summary>
   /// Player 2 with the "Ba" prefix and suffix "Bldg_Fortress" gives "Ba_Bldg_Fortress"; an empty
   /// suffix gives the bare "Ba_".
   /// </summary>
   private string UtilsCH_GetPlayerCivUnitBySuffix(int nPlayer, string suffix)
   {
      return GetCivPrefix(GetPlayerCiv(nPlayer)) + "_" + suffix;
   }

   private string UtilsCH_GetFortress(int nPlayer)
   {
      return UtilsCH_GetPlayerCivUnitBySuffix(nPlayer, "Bldg_Fortress");
   }

   private string UtilsCH_GetGuardtower(int nPlayer)
   {
      return UtilsCH_GetPlayerCivUnitBySuffix(nPlayer, "Bldg_GuardTower");
   }

   // The player's civilization's proto units whose name after the prefix starts with start.
   private List<string> UtilsCH_GetPlayerCivUnitsStartingWith(int nPlayer, string start)
   {
      string name = UtilsCH_GetPlayerCivUnitBySuffix(nPlayer, start);
      // A plain prefix test: "Gr_Bldg_Wall" matches both Gr_Bldg_WallLong and Gr_Bldg_WallGate.
      // Matches keep the order of the proto unit list.
      return GetProtoUnitNames().Where(u => u.StartsWith(name)).ToList();
   }

   private List<string> UtilsCH_GetListOfWalls(int nPlayer)
   {
      return UtilsCH_GetPlayerCivUnitsStartingWith(nPlayer, "Bldg_Wall");
   }

   private List<string> UtilsCH_GetInfantryMilitaryUnits(int nPlayer)
   {
      return UtilsCH_GetPlayerCivUnitsStartingWith(nPlayer, "Inf_");
   }

   /// <summary>
   /// Any type other than Ranged counts as melee, meaning the Inf_ units followed by the Cav_
   /// units.
   /// </summary>
   private List<string> UtilsCH_GetMilitaryByAttackType(int nPlayer, UnitAttackInfo attackType)
   {
      if(attackType == UnitAttackInfo.Ranged)
         return UtilsCH_GetPlayerCivUnitsStartingWith(nPlayer, "Arc_");
      return UtilsCH_GetInfantryMilitaryUnits(nPlayer).Concat(UtilsCH_GetPlayerCivUnitsStartingWith(nPlayer, "Cav_")).ToList();
   }

   /// <summary>
   /// Queues a replacement for every other civ's wall with the player's own civ's wall of the same
   /// name. For a "Ba" player, "Gr_Bldg_WallLong" becomes "Ba_Bldg_WallLong". The name is cut after
   /// the first '_'; a name with no '_' is tested whole, since IndexOf gives -1 and Substring
   /// starts at 0.
   /// </summary>
   private void UtilsCH_ForceWallsToMatchPlayerCiv(int nPlayer)
   {
      string prefix = UtilsCH_GetPlayerCivUnitBySuffix(nPlayer, "");
      foreach(string unit in GetProtoUnitNames())
      {
         string name = unit.Substring(unit.IndexOf('_') + 1);
         if(!unit.StartsWith(prefix) && name.StartsWith("Bldg_Wall"))
            AddObjectReplacement(unit, prefix + name);
      }
   }

   private bool UtilsCH_IsCivMatching(int nPlayer, int nCiv)
   {
      return GetPlayerCiv(nPlayer) == nCiv;
   }

   private int UtilsCH_GetAgeTechID(int nPlayer, int nAge)
   {
      // The tech table rows are civilizations; the age table starts at age 2.
      int nCiv = GetPlayerCiv(nPlayer);
      // Ages 1 and lower read the start table; age 2 reads column 0 of the age table and age 4
      // reads column 2.
      return nAge <= 1 ? m_TechData_Start[nCiv] : m_TechData_Age[nCiv, nAge - 2];
   }

   private int UtilsCH_GetMiscTechByTypeAndAge(int nPlayer, MiscTechType type, int nAge)
   {
      // For a "Ba" player, TechTOW and level 1 look up "Ba_TechTOW1".
      return GetTechID(UtilsCH_GetPlayerCivUnitBySuffix(nPlayer, type.ToString() + nAge));
   }

   private void UtilsCH_UpgradeTech(int nPlayer, TechLevelSet techLevel)
   {
      UtilsCH_UpgradeTech(nPlayer, techLevel, 0, true);
   }

   /// <summary>
   /// Builds one trigger that, once game time reaches nOffset, sets each MiscTechType tech of the
   /// level to m_TechStatusActive, WAL before TOW as the enum declares them. The counter is read
   /// and then advanced, so each call gets a new CH_ name.
   /// </summary>
   private void UtilsCH_UpgradeTech(int nPlayer, TechLevelSet techLevel, int nOffset, bool bActive)
   {
      CreateTrigger("CH_" + m_CurrentCHTriggerIndex++, bActive);
      TriggerCondition_GameTime(">=", nOffset);
      foreach(MiscTechType type in Enum.GetValues<MiscTechType>())
      {
         TriggerEffect_SetTechStatus(nPlayer, UtilsCH_GetMiscTechByTypeAndAge(nPlayer, type, techLevel.Level), m_TechStatusActive);
      }
   }
   #endregion

   #region UTIL GENERIC - CUSTOM TRIGGERS
   /// <summary>
   /// Creates no trigger: the effects go to whichever trigger is current, and an empty list adds
   /// none.
   /// </summary>
   private void UtilsCT_ModifyUnits(int nPlayer, List<string> units, ModifyProtoUnitFields field, float fAmount)
   {
      foreach(string unit in units)
      {
         TriggerEffect_ModifyProtounit(nPlayer, unit, field, fAmount);
      }
   }

   private void UtilsCT_ModifyUnitHealth(int nPlayer, string unit, float fAmount, float fDelay)
   {
      CreateTrigger("CT_" + m_CurrentCTTriggerIndex++);
      TriggerCondition_GameTime(">=", fDelay);
      TriggerEffect_ModifyProtounit(nPlayer, unit, ModifyProtoUnitFields.MaxHitpoints, fAmount);
   }

   /// <summary>
   /// Makes one trigger for each age whose change is not zero, gated on that age's tech being
   /// active. Values (0, 0.1, 0.2, 0.3) give three triggers, for ages 2, 3 and 4. Every unit gets
   /// the same change, as HandDPS when bIsMelee is set and otherwise as RangedDPS.
   /// </summary>
   private void UtilsCT_ModifyUnitDPS(int nPlayer, List<string> units, float fAge1, float fAge2, float fAge3, float fAge4, bool bIsMelee)
   {
      float[] modifiers = { fAge1, fAge2, fAge3, fAge4 };
      for(int nAge = 1; nAge <= 4; nAge++)
      {
         // An age without a change gets no trigger.
         if(modifiers[nAge - 1] == 0)
            continue;
         CreateTrigger("CT_" + m_CurrentCTTriggerIndex++);
         TriggerCondition_TechStatus(nPlayer, UtilsCH_GetAgeTechID(nPlayer, nAge), m_TechStatusActive);
         UtilsCT_ModifyUnits(nPlayer, units, bIsMelee ? ModifyProtoUnitFields.HandDPS : ModifyProtoUnitFields.RangedDPS, modifiers[nAge - 1]);
      }
   }

   private void UtilsCT_ModifyUnitRangedDPS(int nPlayer, string unit, float fAge1, float fAge2, float fAge3, float fAge4)
   {
      UtilsCT_ModifyUnitDPS(nPlayer, new List<string>() {unit}, fAge1, fAge2, fAge3, fAge4, false);
   }

   private void UtilsCT_SetDPSPopCheckToggle(float fModifier, List<string> units, int nPlayer, int nHuman, int nPop, bool bIsMelee)
   {
      // The quest var is 1 while the change holds, so each trigger fires once per crossing of nPop:
      // state 0 applies the change, state 1 takes it back.
      string state = "CT_PopCheck_" + m_CurrentCTTriggerIndex;
      for(int nState = 0; nState <= 1; nState++)
      {
         // Both triggers are active and looping. With nPop 40 and fModifier 0.1, reaching 40 adds
         // 0.1 and sets the var to 1; falling below 40 adds -0.1 and sets it back to 0.
         CreateTrigger("CT_" + m_CurrentCTTriggerIndex++, true, false, true);
         TriggerCondition_PlayerPopulation(nHuman, nState == 0 ? ">=" : "<", nPop);
         TriggerCondition_QuestVarCheck(state, "==", nState);
         UtilsCT_ModifyUnits(nPlayer, units, bIsMelee ? ModifyProtoUnitFields.HandDPS : ModifyProtoUnitFields.RangedDPS,
            nState == 0 ? fModifier : -fModifier);
         TriggerEffect_QuestVarSet(state, 1 - nState);
      }
   }
   #endregion

   #region UTIL GENERIC - ECONOMY
   /// <summary>
   /// For each non-human player of the team, this makes 4 × 3 = 12 looping trades, one for each
   /// ordered pair of different resources. fSellAmount is granted as given, so a sale is passed as
   /// a negative amount (-1000 in the tests). The names hold the player and the pair, so repeating
   /// a team repeats the names.
   /// </summary>
   private void UtilsEC_AddMarketManager(int nTeam, float fSellAbove, float fBuyBelow, float fSellAmount, float fBuyAmount, float fInterval)
   {
      string[] resources = { "food", "wood", "gold", "stone" };
      for(int p = 1; p < cNumberPlayers; p++)
      {
         if(GetPlayerTeam(p) != nTeam || IsPlayerHuman(p))
            continue;
         foreach(string sell in resources)
         {
            foreach(string buy in resources.Where(r => r != sell))
            {
               CreateTrigger("EC_Market_P" + p + "_" + sell + "_" + buy, true, false, true);
               TriggerCondition_Timer(fInterval);
               TriggerCondition_PlayerResource(p, sell, ">", fSellAbove);
               TriggerCondition_PlayerResource(p, buy, "<", fBuyBelow);
               TriggerEffect_GrantResources(p, sell, fSellAmount);
               TriggerEffect_GrantResources(p, buy, fBuyAmount);
            }
         }
      }
   }
   #endregion

   #region UTIL GENERIC - WAVES AND ATTACKS
   private string UtilsAH_ConvertAreaToTriggerString(string area)
   {
      GetAreaCenter(area, out float x, out float z);
      // A center of (150, 220) gives "150, 0, 220".
      return x + ", 0, " + z;
   }

   // The loop that both spawn helpers share. It returns the group that each wave spawns into.
   private string UtilsWA_CreateSpawnLoop(float fDelay, int nPlayer, List<UnitDataSet> units, Action<int> conditions, float fInterval,
      List<string> spawnLocs)
   {
      // The group and its loop trigger share the number read here; the counter moves on only after
      // the trigger is made.
      string group = "WA_Group_" + m_CurrentGroupIndex;
      int nTrigger = CreateTrigger("WA_SpawnLoop_" + m_CurrentGroupIndex++, true, false, true);
      // The callback gets the new trigger's id and may create or switch triggers before the loop's
      // own conditions are added.
      conditions(nTrigger);
      // The caller may have left another trigger current.
      SwitchToTrigger(nTrigger);
      TriggerCondition_GameTime(">=", fDelay);
      TriggerCondition_Timer(fInterval);
      foreach(UnitDataSet unitData in units)
      {
         // Each unit adds its own count condition, and one spawn effect per location, all on this
         // one trigger.
         TriggerCondition_PlayerUnitCount(nPlayer, unitData.Unit, "<", unitData.MaintainCount);
         foreach(string loc in spawnLocs)
         {
            TriggerEffect_SpawnUnits(nPlayer, unitData.Unit, unitData.Count, loc, group);
         }
      }
      // The loop trigger stays current, so the caller's next conditions and effects land on it.
      return group;
   }

   private void UtilsWA_ConditionalSpawnWaveLoop(float fDelay, int nPlayer, List<UnitDataSet> units, int nUpTo, float fUpToDelay,
      Action<int> conditions, List<string> spawnLocs, List<string> targetLocs, float fLoopInterval)
   {
      // Read before UtilsWA_CreateSpawnLoop advances the counter, so the wave var carries the
      // group's number.
      string waves = "WA_Waves_" + m_CurrentGroupIndex;
      string group = UtilsWA_CreateSpawnLoop(fDelay, nPlayer, units, conditions, fLoopInterval, spawnLocs);
      // The loop ends after nUpTo waves or fUpToDelay seconds after it starts, whichever comes first.
      TriggerCondition_QuestVarCheck(waves, "<", nUpTo);
      // The tests expect bounds of 1970 and 1300 here, each being fDelay plus fUpToDelay.
      TriggerCondition_GameTime("<", fDelay + fUpToDelay);
      TriggerEffect_QuestVarModify(waves, "+", 1);
      foreach(string loc in targetLocs)
      {
         TriggerEffect_AttackMove(group, loc);
      }
   }

   private void UtilsAA_ConditionalSpawnAIAttackLoop(float fDelay, int nPlayer, List<UnitDataSet> units, Action<int> conditions,
      float fWaveInterval, string spawnLoc, List<string> targetLocs)
   {
      string group = UtilsWA_CreateSpawnLoop(fDelay, nPlayer, units, conditions, fWaveInterval, new List<string>() {spawnLoc});
      // Without target locations the player's AI picks what the group attacks.
      if(targetLocs == null)
      {
         TriggerEffect_AIAttack(nPlayer, group);
         return;
      }
      foreach(string loc in targetLocs)
      {
         TriggerEffect_AttackMove(group, loc);
      }
   }
   #endregion

   #region UTIL GENERIC - INITIALIZATION
   private void UtilsGT_PreInit()
   {
      // The generic type follows _gtStartingPlayerLevel, and a missing PlayerLevel gives the
      // starting level. The tier is a truncating integer division; the tests expect levels 5, 33
      // and 45 to give tiers 0, 2 and 4.
      int nLevel = Math.Clamp(VariableGet("PlayerLevel", _gtStartingPlayerLevel), _gtStartingPlayerLevel, _gtMaxPlayerLevel);
      VariableSet(_gtPlayerTier, (nLevel - _gtStartingPlayerLevel) / _gtLevelsPerTier);
   }

   private void UtilsGT_Init()
   {
      // Tier 0 when PreInit has not stored one; the tier indexes the three nugget arrays.
      int nTier = VariableGet(_gtPlayerTier, 0);
      CreateTrigger("GT_Tier" + nTier + "_Nuggets");
      // Uses player 0's civ prefix, so with the example's tables "Gr_Nugget_" finds
      // Gr_Nugget_Guardian.
      List<string> nuggets = UtilsCH_GetPlayerCivUnitsStartingWith(0, "Nugget_");
      UtilsCT_ModifyUnits(0, nuggets, ModifyProtoUnitFields.MaxHitpoints, _gtNuggetHp[nTier]);
      UtilsCT_ModifyUnits(0, nuggets, ModifyProtoUnitFields.HandDPS, _gtNuggetMeleeDps[nTier]);
      UtilsCT_ModifyUnits(0, nuggets, ModifyProtoUnitFields.RangedDPS, _gtNuggetRangedDps[nTier]);
   }
   #endregion
}
