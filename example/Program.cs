// Does the engine's part: fills the stand-in's tables with a small game, takes map variables as
// name=value arguments, runs the script and prints what it set up.
using System;

/// <summary>
/// Load only fills tables and Main only runs and prints, so the tests call Load alone and can
/// change the tables before running the script.
/// </summary>
public static class Program
{
   public static RMScript Load(params string[] args)
   {
      RMScript map = new RMScript();
      // Player 0 is nature. Players 1 (human) and 3 are one team, players 2 and 4 the enemy team.
      map.Players.Add((0, false, 1));
      map.Players.Add((1, true, 1));
      map.Players.Add((2, false, 3));
      map.Players.Add((1, false, 1));
      map.Players.Add((2, false, 3));
      // Keys are the Civ values in the player tuples, so civ 1 names its units with "Gr" and civ 3
      // with "Ba".
      map.CivPrefixes[1] = "Gr";
      map.CivPrefixes[3] = "Ba";
      map.ProtoUnits.AddRange(new[] { "Gr_Shp_CatTrireme", "A01_Bldg_GuardTower", "NPC_Badari_Barracks", "Gr_Nugget_Guardian" });
      // IDs run on from 500, WAL before TOW in each age, so Gr gets 500 to 507 and Ba 508 to 515,
      // which makes Ba_TechTOW1 509.
      int nTech = 500;
      foreach(string prefix in new[] { "Gr", "Ba" })
      {
         foreach(string unit in new[] { "Bldg_Fortress", "Bldg_GuardTower", "Bldg_WallLong", "Bldg_WallGate", "Bldg_Dock", "Inf_Spearman",
            "Arc_Bowman", "Cav_Lancer" })
         {
            map.ProtoUnits.Add(prefix + "_" + unit);
         }
         for(int nAge = 1; nAge <= 4; nAge++)
         {
            map.TechIDs[prefix + "_TechWAL" + nAge] = nTech++;
            map.TechIDs[prefix + "_TechTOW" + nAge] = nTech++;
         }
      }
      map.ProtoUnits.AddRange(new[] { "Ba_Inf_ShieldBearer", "Ba_Inf_RoyalGuard", "Ba_Arc_WarChariot", "Ba_Arc_MountedArcher", "Ba_Spc_Priest" });
      // Centers as (x, z); the script turns Player1's into the text "40, 0, 60".
      map.Areas["Player1"] = (40, 60);
      map.Areas["Quest_Area_C"] = (150, 220);
      foreach(string arg in args)
      {
         // The limit of 2 keeps later '=' signs in the value, so "a=b=c" sets a to "b=c". An
         // argument without '=' has no pair[1] and throws, and a repeated name keeps its last
         // value.
         string[] pair = arg.Split('=', 2);
         map.Variables[pair[0]] = pair[1];
      }
      return map;
   }

   public static void Main(string[] args)
   {
      RMScript map = Load(args);
      map.Main();
      Console.WriteLine("Status: " + map.StatusText + " (" + map.StatusProgress + ")");
      foreach((string kind, string text) in map.Log)
      {
         Console.WriteLine(kind + ": " + text);
      }
      foreach((string from, string to) in map.Replacements)
      {
         Console.WriteLine("Replace: " + from + " -> " + to);
      }
      // Triggers print in creation order, which is also their Id order.
      foreach(Trigger trigger in map.Triggers)
      {
         Console.WriteLine("Trigger " + trigger.Id + " " + trigger.Name + " [active " + trigger.Active + ", run at once " + trigger.RunImmediately +
            ", loop " + trigger.Loop + ", priority " + trigger.Priority + ", " + trigger.FlagA + ", " + trigger.FlagB + "]");
         trigger.Conditions.ForEach(c => Console.WriteLine("   if " + c));
         trigger.Effects.ForEach(e => Console.WriteLine("   do " + e));
      }
   }
}
