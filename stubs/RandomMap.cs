// Stand-in for the game engine's random map scripting API, not the engine: it holds only what the
// script calls, records what the script asks and answers from tables that the host's part fills.
using System;
using System.Collections.Generic;
using System.Globalization;

public enum ModifyProtoUnitFields { HandBonusVsBuilding, MaxHitpoints, HandDPS, RangedDPS }

public enum TerrainPickerRegionType { }

public class TerrainData { }

public class AnimalCollective { }

public class Class
{
   public readonly string Name;
   public readonly List<ClassDistanceConstraint> Constraints = new List<ClassDistanceConstraint>();

   public Class(string name)
   {
      Name = name;
   }
}

public class ClassDistanceConstraint
{
   public readonly string Name;
   public readonly float Distance;

   public ClassDistanceConstraint(string name, Class cls, float distance)
   {
      Name = name;
      Distance = distance;
      cls.Constraints.Add(this);
   }
}

public class Trigger
{
   public int Id;
   public string Name;
   public bool Active, RunImmediately, Loop, FlagA, FlagB;
   public int Priority;
   public readonly List<string> Conditions = new List<string>();
   public readonly List<string> Effects = new List<string>();
}

public abstract class RandomMap
{
   // Filled by the host's part.
   public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();
   public readonly List<(int Team, bool Human, int Civ)> Players = new List<(int Team, bool Human, int Civ)>();
   public readonly Dictionary<int, string> CivPrefixes = new Dictionary<int, string>();
   public readonly List<string> ProtoUnits = new List<string>();
   public readonly Dictionary<string, int> TechIDs = new Dictionary<string, int>();
   public readonly Dictionary<string, (float X, float Z)> Areas = new Dictionary<string, (float X, float Z)>();

   // Recorded from the script.
   public string StatusText, Terrain, Scenario;
   public float StatusProgress;
   public bool SkipBeautify;
   public readonly List<(string Kind, string Text)> Log = new List<(string Kind, string Text)>();
   public readonly List<(string From, string To)> Replacements = new List<(string From, string To)>();
   public readonly List<Class> Placements = new List<Class>();
   public readonly List<Trigger> Triggers = new List<Trigger>();
   private Trigger m_CurrentTrigger;

   public abstract void Main();

   public T VariableGet<T>(string name, T defaultValue)
   {
      return Variables.TryGetValue(name, out string value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
   }

   public void VariableSet(string name, object value)
   {
      Variables[name] = Convert.ToString(value, CultureInfo.InvariantCulture);
   }

   public void Info(string text) { Log.Add(("Info", text)); }
   public void Error(string text) { Log.Add(("Error", text)); }

   public void SetStatusText(string text, float progress)
   {
      StatusText = text;
      StatusProgress = progress;
   }

   public void GetTerrain(string region) { Terrain = region; }
   public void InitializeFromScenario(string file) { Scenario = file; }
   public void SetSkipBeautify(bool skip) { SkipBeautify = skip; }
   public void AddObjectReplacement(string from, string to) { Replacements.Add((from, to)); }
   public void PlaceExternalObjects(Class cls) { Placements.Add(cls); }

   public int cNumberPlayers => Players.Count;
   public int GetPlayerTeam(int player) { return Players[player].Team; }
   public bool IsPlayerHuman(int player) { return Players[player].Human; }
   public int GetPlayerCiv(int player) { return Players[player].Civ; }
   public string GetCivPrefix(int civ) { return CivPrefixes[civ]; }
   public List<string> GetProtoUnitNames() { return ProtoUnits; }
   public int GetTechID(string name) { return TechIDs.TryGetValue(name, out int id) ? id : -1; }

   public void GetAreaCenter(string area, out float x, out float z)
   {
      (x, z) = Areas[area];
   }

   public int CreateTrigger(string name, bool active = true, bool runImmediately = false, bool loop = false, int priority = 3,
      bool flagA = false, bool flagB = false)
   {
      m_CurrentTrigger = new Trigger { Id = Triggers.Count, Name = name, Active = active, RunImmediately = runImmediately, Loop = loop,
         Priority = priority, FlagA = flagA, FlagB = flagB };
      Triggers.Add(m_CurrentTrigger);
      return m_CurrentTrigger.Id;
   }

   public void SwitchToTrigger(int id) { m_CurrentTrigger = Triggers[id]; }
   public void SetTriggerPriority(int priority) { m_CurrentTrigger.Priority = priority; }

   private void Condition(string name, params object[] args)
   {
      m_CurrentTrigger.Conditions.Add(name + "(" + string.Join(", ", args) + ")");
   }

   private void Effect(string name, params object[] args)
   {
      m_CurrentTrigger.Effects.Add(name + "(" + string.Join(", ", args) + ")");
   }

   public void TriggerCondition_QuestVarCheck(string var, string op, int value) { Condition("QuestVarCheck", var, op, value); }
   public void TriggerCondition_PlayerUnitCount(int player, string unit, string op, int count) { Condition("PlayerUnitCount", player, unit, op, count); }
   public void TriggerCondition_IsQuestComplete(int questId) { Condition("IsQuestComplete", questId); }
   public void TriggerCondition_Timer(float seconds) { Condition("Timer", seconds); }
   public void TriggerCondition_GameTime(string op, float seconds) { Condition("GameTime", op, seconds); }
   public void TriggerCondition_PlayerPopulation(int player, string op, int count) { Condition("PlayerPopulation", player, op, count); }
   public void TriggerCondition_PlayerResource(int player, string resource, string op, float amount) { Condition("PlayerResource", player, resource, op, amount); }
   public void TriggerCondition_TechStatus(int player, int tech, int status) { Condition("TechStatus", player, tech, status); }

   public void TriggerEffect_QuestVarSet(string var, int value) { Effect("QuestVarSet", var, value); }
   public void TriggerEffect_QuestVarModify(string var, string op, int value) { Effect("QuestVarModify", var, op, value); }
   public void TriggerEffect_GrantResources(int player, string resource, float amount) { Effect("GrantResources", player, resource, amount); }
   public void TriggerEffect_ModifyProtounit(int player, string unit, ModifyProtoUnitFields field, float value) { Effect("ModifyProtounit", player, unit, field, value); }
   public void TriggerEffect_UnforbidAndEnableUnit(int player, string unit) { Effect("UnforbidAndEnableUnit", player, unit); }
   public void TriggerEffect_ForbidAndDisableUnit(int player, string unit) { Effect("ForbidAndDisableUnit", player, unit); }
   public void TriggerEffect_SetTechStatus(int player, int tech, int status) { Effect("SetTechStatus", player, tech, status); }
   public void TriggerEffect_SpawnUnits(int player, string unit, int count, string location, string group) { Effect("SpawnUnits", player, unit, count, location, group); }
   public void TriggerEffect_AttackMove(string group, string location) { Effect("AttackMove", group, location); }
   public void TriggerEffect_AIAttack(int player, string group) { Effect("AIAttack", player, group); }
}
