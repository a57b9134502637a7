/*
 * xUnit tests that build the example game with Program.Load, run the script and check what it
 * recorded. Conditions and effects are compared as the text "Name(arg, arg)", so the checks depend
 * on exact argument order and number formatting, and on trigger names. Most tests go through
 * RunQuest, which adds a valid scenario and quest id. Tests that need other tables call Load,
 * change them, then Run.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RMScriptTests
{
   // The example's game, with the map variables given, run through Main().
   private static RMScript Run(RMScript map)
   {
      map.Main();
      return map;
   }

   private static RMScript RunQuest(params string[] args)
   {
      // The quest arguments come last and a repeated name keeps its last value, so a caller cannot
      // override scenarioFile or QuestID here; the refusal test therefore calls Load itself.
      return Run(Program.Load(args.Concat(new[] { "scenarioFile=quest.scx", "QuestID=7" }).ToArray()));
   }

   private static Trigger Find(RMScript map, string name)
   {
      // Single throws on a missing or repeated name, so each lookup also proves the name is
      // unique.
      return map.Triggers.Single(t => t.Name == name);
   }

   private static List<Trigger> Spawning(RMScript map, int nPlayer)
   {
      // The comma after the number keeps "SpawnUnits(2," from matching a player such as 24.
      return map.Triggers.Where(t => t.Effects.Any(e => e.StartsWith("SpawnUnits(" + nPlayer + ","))).ToList();
   }

   [Fact]
   public void LoadsTheMap()
   {
      RMScript map = RunQuest();
      Assert.Equal(("Done.", 1.0f), (map.StatusText, map.StatusProgress));
      Assert.Equal(("Greek Inland", "quest.scx", true), (map.Terrain, map.Scenario, map.SkipBeautify));
      Assert.Contains(map.Log, l => l.Text.EndsWith("region:[Greek Inland]"));
      // The two wall swaps come first, in proto unit order; the other swaps follow in the script's
      // order.
      Assert.Equal(new[] { ("Gr_Bldg_WallLong", "Ba_Bldg_WallLong"), ("Gr_Bldg_WallGate", "Ba_Bldg_WallGate"),
         ("NPC_Badari_Barracks", "StartBarracks"), ("Gr_Shp_CatTrireme", "CustomShip"), ("A01_Bldg_GuardTower", "CustomTower") },
         map.Replacements);
      Class questTargets = Assert.Single(map.Placements);
      Assert.Equal(30, Assert.Single(questTargets.Constraints).Distance);
   }

   [Fact]
   public void RefusesToLoadWithoutScenarioOrQuest()
   {
      // Both failures must end loading before any scenario, trigger or placement is recorded.
      RMScript noScenario = Run(Program.Load("QuestID=7"));
      Assert.Equal("Failed to load. Invalid scenarioFile.", noScenario.StatusText);
      RMScript noQuest = Run(Program.Load("scenarioFile=quest.scx", "QuestID=0"));
      Assert.Equal("QuestID is invalid!", noQuest.StatusText);
      Assert.Contains(("Error", "QuestID is invalid!"), noQuest.Log);
      foreach(RMScript map in new[] { noScenario, noQuest })
      {
         Assert.Equal(1.0f, map.StatusProgress);
         Assert.Null(map.Scenario);
         Assert.Empty(map.Triggers);
      }
   }

   [Fact]
   public void BarracksLossesSetFlagsAndGrantResources()
   {
      RMScript map = RunQuest("MainPlayerID=3");
      string[] resources = { "stone", "gold", "wood", "food" };
      for(int n = 1; n <= 4; n++)
      {
         // Barracks flag n fires once player 2 has 4 - n or fewer StartBarracks, so flag 1 fires
         // at 3 and flag 4 at 0. The watch triggers grant stone, gold, wood and food in that order
         // to the main player, and MainPlayerID=3 moves the grants to player 3.
         Assert.Equal("PlayerUnitCount(2, StartBarracks, <=, " + (4 - n) + ")", Find(map, "T_barracks" + n).Conditions.Single());
         Assert.Equal("QuestVarSet(barracks" + n + ", 1)", Find(map, "T_barracks" + n).Effects.Single());
         Assert.Equal("QuestVarCheck(barracks" + n + ", ==, 1)", Find(map, "T_barracks" + n + "_Watch").Conditions.Single());
         Assert.Equal("GrantResources(3, " + resources[n - 1] + ", 1000)", Find(map, "T_barracks" + n + "_Watch").Effects.Single());
      }
      Assert.Equal("GrantResources(1, stone, 1000)", Find(RunQuest(), "T_barracks1_Watch").Effects.Single());
   }

   [Fact]
   public void QuestCompletionSetsItsFlag()
   {
      Trigger tracker = Find(RunQuest(), "QuestObjectiveCompleteTracker");
      Assert.Equal(new[] { "IsQuestComplete(7)" }, tracker.Conditions);
      Assert.Equal(new[] { "QuestVarSet(questobjcomplete, 1)" }, tracker.Effects);
   }

   [Fact]
   public void MainPlayersArmyRules()
   {
      RMScript map = RunQuest();
      Assert.Equal(new[] { "ModifyProtounit(1, Gr_Inf_Spearman, HandBonusVsBuilding, 2)" }, Find(map, "InfantryBalance").Effects);
      Assert.Equal(new[] { "UnforbidAndEnableUnit(1, CustomArcher)" }, Find(map, "TrainUnit").Effects);
      Assert.Equal(new[] { "ForbidAndDisableUnit(1, Gr_Bldg_Dock)" }, Find(map, "NoDocks").Effects);
   }

   [Fact]
   public void Player4WavesEndOnTheirBarracksFlagAndLimits()
   {
      List<Trigger> waves = Spawning(RunQuest(), 4);
      Assert.Equal(8, waves.Count);
      Assert.All(waves, t => Assert.True(t.Loop));
      for(int n = 1; n <= 4; n++)
      {
         Assert.Equal(2, waves.Count(t => t.Conditions.Contains("QuestVarCheck(barracks" + n + ", ==, 0)")));
      }
      foreach(Trigger wave in waves)
      {
         bool bIsRoyalGuard = wave.Effects[0].Contains("RoyalGuard");
         // A quest var counts the waves up to 50, and game time ends the loop upToDelay after it starts.
         string waveCount = wave.Effects.Single(e => e.StartsWith("QuestVarModify(")).Split('(', ',')[1];
         Assert.Contains("QuestVarCheck(" + waveCount + ", <, 50)", wave.Conditions);
         Assert.Contains(bIsRoyalGuard ? "GameTime(<, 1970)" : "GameTime(<, 1300)", wave.Conditions);
         Assert.Contains(bIsRoyalGuard ? "Timer(25)" : "Timer(14)", wave.Conditions);
         // The target is Player1's center (40, 60).
         Assert.EndsWith(", 40, 0, 60)", wave.Effects.Single(e => e.StartsWith("AttackMove(")));
      }
   }

   [Fact]
   public void Player2AttacksRunOnceNoBarracksStandsUntilQuestComplete()
   {
      List<Trigger> attacks = Spawning(RunQuest(), 2);
      Assert.Equal(8, attacks.Count);
      foreach(Trigger attack in attacks)
      {
         // The first two conditions come from the callback, which runs before the loop's own
         // GameTime and Timer conditions are added.
         Assert.Equal(new[] { "PlayerUnitCount(2, StartBarracks, <=, 0)", "QuestVarCheck(questobjcomplete, ==, 0)" }, attack.Conditions.Take(2));
         Assert.Contains(", 150, 0, 220, ", attack.Effects[0]);
         Assert.StartsWith("AIAttack(2, ", attack.Effects.Last());
      }
   }

   [Theory]
   [InlineData("IsLEGENDARY=true", 800, "-0.2", 14, 240, true, true)]
   [InlineData("IsREPEAT=true bIsELITE=true", 500, "-0.5", 12, 480, true, false)]
   [InlineData("IsREPEAT=false", 350, "-0.3", 8, 480, false, false)]
   public void DifficultyTiersBoostOnlyTheEnemyAI(string tier, int nBuy, string baseDps, int nPopChecks, int nFirstUpgrade, bool bWallsToAge4,
      bool bIsLegendary)
   {
      RMScript map = RunQuest(tier.Split(' '));
      List<string> effects = map.Triggers.SelectMany(t => t.Effects).ToList();
      foreach(int p in new[] { 2, 4 })
      {
         Assert.Contains("GrantResources(" + p + ", wood, " + nBuy + ")", Find(map, "EC_Market_P" + p + "_food_wood").Effects);
         // 2 is the active tech status that the script passes.
         Assert.Contains(map.Triggers, t => t.Conditions.Contains("TechStatus(" + p + ", 833, 2)") &&
            t.Effects.Contains("ModifyProtounit(" + p + ", Ba_Inf_Spearman, HandDPS, " + baseDps + ")"));
         // Only the applying half of each population toggle is counted, so nPopChecks is the
         // number of toggles for each enemy player.
         Assert.Equal(nPopChecks, map.Triggers.Count(t => t.Conditions.Any(c => c.StartsWith("PlayerPopulation(1, >=")) &&
            t.Effects[0].StartsWith("ModifyProtounit(" + p + ",")));
         Assert.Contains("ModifyProtounit(" + p + ", Ba_Bldg_Fortress, MaxHitpoints, 15000)", effects);
         // Legendary fortresses gain ranged DPS from age 2 on; age 1's change is 0 and gets no trigger.
         Assert.Equal(new[] { 830, 831, 832 }.Take(bIsLegendary ? 3 : 0).Select(n => "TechStatus(" + p + ", " + n + ", 2)"),
            map.Triggers.Where(t => t.Effects.Any(e => e.StartsWith("ModifyProtounit(" + p + ", Ba_Bldg_Fortress, RangedDPS")))
            .Select(t => t.Conditions.Single()));
         Assert.Equal(bIsLegendary, effects.Contains("ModifyProtounit(" + p + ", Ba_Bldg_GuardTower, MaxHitpoints, 5000)"));
         Assert.Equal(bWallsToAge4, map.Triggers.Any(t => t.Name == "p" + p + "setWallsAndTowersToAge4"));
         // The first upgrade uses level 1, so it sets Ba_TechTOW1, which is 509 in the example's
         // tables.
         Assert.Contains(map.Triggers, t => t.Name.StartsWith("CH_") && t.Conditions.Contains("GameTime(>=, " + nFirstUpgrade + ")") &&
            t.Effects.Contains("SetTechStatus(" + p + ", " + map.TechIDs["Ba_TechTOW1"] + ", 2)"));
      }
      // Nothing the tiers set up changes a player of the human's team or nature.
      foreach(Trigger trigger in map.Triggers.Where(t => t.Name.StartsWith("EC_") || t.Name.StartsWith("CT_") || t.Name.StartsWith("CH_")))
      {
         // The pattern matches any effect whose first argument is 0, 1 or 3, meaning nature or a
         // player of the human's team.
         Assert.All(trigger.Effects, e => Assert.DoesNotMatch(@"^\w+\([013],", e));
      }
   }

   [Fact]
   public void WallsAndTowersToAgeSFollowTheCivilization()
   {
      RMScript map = Program.Load("scenarioFile=quest.scx", "QuestID=7", "SetWallsAndTowersToAgeS=true");
      // Civ 5 shares the "Ba" prefix, so unit names stay the same while the civ-indexed tables
      // give player 4 its own IDs, 1502 to 1504 where player 2 gets 57 to 59.
      map.Players[4] = (2, false, 5);
      map.CivPrefixes[5] = "Ba";
      Run(map);
      Assert.DoesNotContain(map.Triggers, t => t.Name.EndsWith("Age4"));
      Assert.Equal(new[] { 53, 54, 268, 57, 58, 59, 302 }.Select(n => "SetTechStatus(2, " + n + ", 2)"), Find(map, "p2setWallsAndTowersToAgeS").Effects);
      Assert.Equal(new[] { 53, 54, 268, 1502, 1503, 1504, 302 }.Select(n => "SetTechStatus(4, " + n + ", 2)"), Find(map, "p4setWallsAndTowersToAgeS").Effects);
   }

   [Fact]
   public void PopulationToggleTakesItsChangeBack()
   {
      RMScript map = RunQuest();
      Trigger apply = map.Triggers.First(t => t.Conditions.Contains("PlayerPopulation(1, >=, 40)"));
      // The two halves of a toggle are created one after the other, so the take-back trigger has
      // the next Id.
      Trigger takeBack = map.Triggers[apply.Id + 1];
      string state = apply.Conditions[1].Split('(', ',')[1];
      Assert.Equal(new[] { "PlayerPopulation(1, >=, 40)", "QuestVarCheck(" + state + ", ==, 0)" }, apply.Conditions);
      Assert.Equal(new[] { "PlayerPopulation(1, <, 40)", "QuestVarCheck(" + state + ", ==, 1)" }, takeBack.Conditions);
      // The take-back half must repeat the applying half's effects with the modifier negated and
      // the state var set to 0.
      Assert.Equal(apply.Effects.Select(e => e.Replace(", 0.1)", ", -0.1)").Replace(state + ", 1)", state + ", 0)")), takeBack.Effects);
      Assert.True(apply.Loop && takeBack.Loop);
   }

   [Fact]
   public void MarketTradesOneResourceForAnother()
   {
      List<Trigger> markets = RunQuest().Triggers.Where(t => t.Name.StartsWith("EC_")).ToList();
      // Two enemy players, each with 4 resources to sell × 3 to buy, make 24.
      Assert.Equal(24, markets.Count);
      foreach(Trigger market in markets)
      {
         // Condition 1 is "PlayerResource(p, sell, >, x)", so its second ", "-separated part is
         // the sold resource.
         string sell = market.Conditions[1].Split(", ")[1];
         string buy = market.Conditions[2].Split(", ")[1];
         Assert.NotEqual(sell, buy);
         Assert.EndsWith(sell + ", -1000)", market.Effects[0]);
         Assert.EndsWith(buy + ", 350)", market.Effects[1]);
      }
   }

   [Theory]
   [InlineData("PlayerLevel=5", 0, 150)]
   [InlineData("PlayerLevel=33", 2, 225)]
   [InlineData("PlayerLevel=45", 4, 700)]
   public void PlayerLevelPicksTheNuggetTier(string level, int nTier, int nHp)
   {
      RMScript map = RunQuest(level);
      Assert.Equal(nTier.ToString(), map.Variables["GT_PlayerTier"]);
      Assert.Contains("ModifyProtounit(0, Gr_Nugget_Guardian, MaxHitpoints, " + nHp + ")", Find(map, "GT_Tier" + nTier + "_Nuggets").Effects);
   }
}
