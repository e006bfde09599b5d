// Stand-in part of the game's PvP/backend server (not rebuilt): the operations HttpManager sends, each reply computed from the request, this machine's clock, the game's PvP table (data/PvPDataList.json) and what earlier requests stored (device bindings, tokens, power, battle counts, weekly and all-time scores and ranks, rewards given).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;

internal sealed class PvPService
{
    // The server's own rules.
    private const int MaxPower = 5;
    private const int PowerRecoverSeconds = 30 * 60;
    private const int DailyScore = 50;
    private const int ScBonusWin = 300;
    private const int ScBonusLose = 100;
    private const int ScBonusDraw = 70;
    private const float ScoreScale1 = 1.5f;
    private const float ScoreScale2 = 3f;
    private const float ScoreClamp = 500f;
    private const float ScoreThrshMin = 100f;
    private const float ScoreThrshMaxWin = 500f;
    private const float ScoreThrshMaxLose = 500f;
    private const int DaySeconds = 24 * 60 * 60;
    private const int WeekSeconds = 7 * DaySeconds;
    // 1970-01-05 (UTC) was a Monday: a ranking week runs from one Monday 00:00 UTC to the next, and each
    // week's ranking opens SettleSeconds after the week starts (the time the last week takes to settle).
    private const int MondayOffset = 4 * DaySeconds;
    private const int SettleSeconds = 20 * 60;
    // The equipment the weekly rank 1 gets besides the rank's currencies (an item of the game's item list).
    internal const string TopRewardItem = "weapon_dragon_01";
    // The winning streak bonus and the weekly free boxes: the table the game shows, data/PvPDataList.json.
    private static readonly JsonData PvPData = JsonMapper.ToObject(File.ReadAllText(Path.Combine(UnityEngine.EngineHost.DataPath, "PvPDataList.json")));
    // Weekly rank reward: rank from, rank to (1-based, inclusive), hard currency, soft currency.
    private static readonly int[,] WeeklyAward = { { 1, 1, 500, 20000 }, { 2, 3, 300, 10000 }, { 4, 10, 200, 5000 }, { 11, 100, 100, 2000 } };
    // All-time reward: all-time rank at most (1-based), all-time score at least, free boxes.
    private static readonly int[,] AllTimeReward = { { 1000, 500, 1 }, { 100, 2000, 2 }, { 10, 5000, 3 } };

    private const int LOSE = 0;
    private const int DRAW = 1;
    private const int WIN = 2;
    private const int NoCycle = int.MinValue;

    private sealed class Battle
    {
        public string Token;
        public string RankToken;
        public int Cycle;
        public int StartScore;
        public int PreLose;
    }

    private sealed class Player
    {
        public string GcId;
        public string Mac;
        public string Uid;
        public int Win;
        public int Lose;
        public int Draw;
        public int Power = MaxPower;
        public long RecoverFrom;
        public bool Ranked;
        public int AllTimeScore;
        public int WeekBattles;
        public int WeekBattlesCycle = NoCycle;
        public long ReceiveDay = -1;
        public long TimesRewardDay = -1;
        public string PowerToken;
        public Battle Battle;
        public int PendingAwardCycle = NoCycle;
        public readonly HashSet<int> AwardedCycles = new HashSet<int>();
        public readonly HashSet<int> AllTimeReceived = new HashSet<int>();
    }

    private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
    private readonly Dictionary<string, string> _macToGc = new Dictionary<string, string>();
    // Weekly scores: cycle → gc_id → score.
    private readonly Dictionary<int, Dictionary<string, int>> _weekly = new Dictionary<int, Dictionary<string, int>>();
    private int _nextUid = 100001;

    // The reply to one decoded request, or null when its method is not an operation of the server.
    public Hashtable Handle(Hashtable req)
    {
        string method = Param(req, "method");
        long now = (DateTimeOffset.UtcNow + GameServer.ClockOffset).ToUnixTimeSeconds();
        Hashtable reply = new Hashtable();
        reply["method"] = method;
        switch (method)
        {
            case "get_time": reply["current_time"] = now; break;
            case "get_info": GetInfo(req, reply, now); break;
            case "bind_mac": BindMac(req, reply, now); break;
            case "unbind": Unbind(req, reply); break;
            case "get_token": GetToken(req, reply, now); break;
            case "settle": Settle(req, reply, now); break;
            case "get_power_info": GetPowerInfo(req, reply, now); break;
            case "add_power": AddPower(req, reply, now); break;
            case "receive_scores": ReceiveScores(req, reply, now); break;
            case "rank": Rank(req, reply, now); break;
            case "get_pvp_time": GetPvPTime(reply, now); break;
            case "verify_award": VerifyAward(req, reply); break;
            case "verify_battle_times": VerifyBattleTimes(req, reply, now); break;
            case "get_alltimebonus": GetAllTimeBonus(req, reply, now); break;
            case "clear": Clear(req, reply); break;
            default: return null;
        }
        return reply;
    }

    // --- operations ---

    // Known device: the player's data; unknown device: "bind" (the client then offers to bind its account).
    private void GetInfo(Hashtable req, Hashtable reply, long now)
    {
        string gc;
        if (!_macToGc.TryGetValue(Param(req, "mac_id"), out gc))
        {
            reply["bind"] = "0";
            return;
        }
        FillInfo(_players[gc], reply, now);
    }

    // Binds the account to this device, unless the account is bound to another device ("bind").
    private void BindMac(Hashtable req, Hashtable reply, long now)
    {
        string gc = Param(req, "gc_id");
        string mac = Param(req, "mac_id");
        Player p;
        _players.TryGetValue(gc, out p);
        if (gc.Length == 0 || mac.Length == 0 || (p != null && p.Mac != null && p.Mac != mac))
        {
            reply["bind"] = "1";
            return;
        }
        if (p == null)
        {
            p = new Player();
            p.GcId = gc;
            p.Uid = (_nextUid++).ToString(CultureInfo.InvariantCulture);
            p.RecoverFrom = now;
            _players[gc] = p;
        }
        string old;
        if (_macToGc.TryGetValue(mac, out old) && old != gc)
            _players[old].Mac = null;
        p.Mac = mac;
        _macToGc[mac] = gc;
        FillInfo(p, reply, now);
    }

    private void Unbind(Hashtable req, Hashtable reply)
    {
        Player p = Find(req);
        if (p == null)
        {
            reply["rc"] = "0";
            return;
        }
        _macToGc.Remove(p.Mac);
        p.Mac = null;
        reply["rc"] = "1";
    }

    // power=1: a token for buying power back. Otherwise a battle starts: it costs one power, and a ranked
    // battle (not practice, ranking open) counts as lost until it is settled ("prelosescore").
    private void GetToken(Hashtable req, Hashtable reply, long now)
    {
        Player p = Find(req);
        if (p == null)
        {
            reply["rc"] = "0";
            return;
        }
        if (Param(req, "power") == "1")
        {
            p.PowerToken = NewToken();
            reply["hash_key"] = p.PowerToken;
            reply["power"] = "1";
            return;
        }
        Refresh(p, now);
        if (p.Power <= 0)
        {
            reply["rc"] = "0";
            return;
        }
        int energy = p.Power;
        if (p.Power >= MaxPower)
            p.RecoverFrom = now;
        p.Power--;

        Battle b = new Battle();
        b.Token = NewToken();
        b.Cycle = Cycle(now);
        bool ranked = Param(req, "practice") != "1" && !Closed(now);
        if (ranked)
        {
            b.RankToken = NewToken();
            b.StartScore = WeekScore(b.Cycle, p.GcId);
            if (req.ContainsKey("otherscore"))
            {
                int selfChange, otherChange, selfBonus, otherBonus;
                Compute(LOSE, b.StartScore, IntParam(req, "otherscore"), 0, 0, out selfChange, out otherChange, out selfBonus, out otherBonus);
                b.PreLose = selfChange;
            }
            else
            {
                // Scored by the client: "scores" is the loss it computed.
                b.PreLose = IntParam(req, "scores");
            }
            AddScore(p, b.Cycle, b.PreLose);
        }
        p.Battle = b;
        reply["hash_key"] = b.Token;
        reply["power"] = "0";
        reply["energy"] = energy;
        reply["t"] = ranked ? b.RankToken : string.Empty;
        reply["prelosescore"] = ranked ? b.PreLose : 0;
    }

    // Ends the battle of the token: counts the result, replaces the pre-applied loss by the result's score
    // change when the battle is ranked, and gives the soft-currency bonus. With "otherscore" the server scores
    // the battle; without it the client did ("scores" is the change over the pre-applied loss).
    private void Settle(Hashtable req, Hashtable reply, long now)
    {
        Player p = Find(req);
        Battle b = p != null ? p.Battle : null;
        if (b == null || Param(req, "token") != b.Token)
        {
            reply["rc"] = "0";
            return;
        }
        p.Battle = null;
        Refresh(p, now);
        int result = IntParam(req, "result");
        if (result == WIN) p.Win++;
        else if (result == DRAW) p.Draw++;
        else p.Lose++;
        bool ranked = b.RankToken != null && Param(req, "t") == b.RankToken;
        if (ranked)
        {
            if (p.WeekBattlesCycle != b.Cycle)
            {
                p.WeekBattlesCycle = b.Cycle;
                p.WeekBattles = 0;
            }
            p.WeekBattles++;
        }

        if (!req.ContainsKey("otherscore"))
        {
            if (ranked)
                AddScore(p, b.Cycle, IntParam(req, "scores"));
            reply["rc"] = "2";
            reply["power"] = p.Power;
            reply["scores"] = WeekScore(ranked ? b.Cycle : Cycle(now), p.GcId);
            return;
        }

        int otherStart = IntParam(req, "otherscore");
        int selfChange = 0, otherChange = 0, selfBonus = 0, otherBonus = 0;
        if (ranked)
        {
            Compute(result, b.StartScore, otherStart, IntParam(req, "selfstreak"), IntParam(req, "otherstreak"),
                out selfChange, out otherChange, out selfBonus, out otherBonus);
            AddScore(p, b.Cycle, selfChange - b.PreLose);
        }
        reply["rc"] = "ok";
        reply["power"] = p.Power;
        reply["selffinalscore"] = WeekScore(ranked ? b.Cycle : Cycle(now), p.GcId);
        reply["otherfinalscore"] = otherStart + otherChange;
        reply["selfscbonus"] = result == WIN ? ScBonusWin : result == DRAW ? ScBonusDraw : ScBonusLose;
        reply["otherscbonus"] = result == WIN ? ScBonusLose : result == DRAW ? ScBonusDraw : ScBonusWin;
        reply["selfstreakbonus"] = selfBonus;
        reply["otherstreakbonus"] = otherBonus;
    }

    // "remain_receive_time" here is the time to the next recovered power (the field this reply's reader takes).
    private void GetPowerInfo(Hashtable req, Hashtable reply, long now)
    {
        Player p = Find(req);
        if (p == null)
        {
            reply["rc"] = "0";
            return;
        }
        Refresh(p, now);
        reply["rc"] = "1";
        reply["power"] = p.Power;
        reply["remain_receive_time"] = RecoverRemain(p, now);
        reply["pvp_remain_time"] = RankRemain(now);
    }

    // Power bought back with the token of a get_token power=1.
    private void AddPower(Hashtable req, Hashtable reply, long now)
    {
        Player p = Find(req);
        if (p == null || p.PowerToken == null || Param(req, "token") != p.PowerToken)
        {
            reply["rc"] = "0";
            return;
        }
        p.PowerToken = null;
        p.Power = MaxPower;
        p.RecoverFrom = now;
        reply["rc"] = "1";
    }

    // The daily score: once a day (UTC) while the ranking is open; "3" while it is closed.
    private void ReceiveScores(Hashtable req, Hashtable reply, long now)
    {
        Player p = Find(req);
        long day = now / DaySeconds;
        if (p == null)
        {
            reply["rc"] = "0";
            reply["remain_receive_time"] = 0;
        }
        else if (Closed(now))
        {
            reply["rc"] = "3";
        }
        else if (p.ReceiveDay == day)
        {
            reply["rc"] = "2";
            reply["remain_receive_time"] = DayRemain(now);
        }
        else
        {
            p.ReceiveDay = day;
            AddScore(p, Cycle(now), DailyScore);
            reply["rc"] = "1";
        }
    }

    // This week's (only while the ranking is open), last week's and the all-time lists, the player's own
    // places, the weekly reward summary and the all-time reward tiers reached and not yet received.
    private void Rank(Hashtable req, Hashtable reply, long now)
    {
        int num = req.ContainsKey("num") ? IntParam(req, "num") : 100;
        int cycle = Cycle(now);
        Player p = Find(req);
        string gc = p != null ? p.GcId : null;

        List<KeyValuePair<string, int>> week = Sorted(WeekTable(cycle));
        List<KeyValuePair<string, int>> all = AllTimeSorted();
        int allRank = IndexOf(all, gc);
        int allScore = p != null ? p.AllTimeScore : 0;

        ArrayList tiers = new ArrayList();
        ArrayList reached = new ArrayList();
        int current = -2;
        for (int i = 0; i < AllTimeReward.GetLength(0); i++)
        {
            tiers.Add(new ArrayList { AllTimeReward[i, 0], AllTimeReward[i, 1], AllTimeReward[i, 2] });
            if (Reached(i, allRank, allScore))
            {
                if (!p.AllTimeReceived.Contains(i))
                    reached.Add(i);
            }
            else if (current == -2)
            {
                current = i;
            }
        }
        reply["current_index"] = current;
        reply["alltime_rank"] = Top(all, num);
        reply["alltime_reward"] = tiers;
        reply["reward_indexes"] = reached;

        Hashtable own = new Hashtable();
        own["alltime_scores"] = allScore;
        own["alltime_rank"] = allRank;
        own["scores"] = gc != null ? WeekScore(cycle, gc) : 0;
        own["rank"] = IndexOf(week, gc);
        reply["own"] = own;

        if (!Closed(now))
            reply["rank"] = Top(week, num);
        reply["last_rank"] = Top(Sorted(WeekTable(cycle - 1)), num);
        reply["total_user"] = week.Count;

        int last = WeeklyAward.GetLength(0) - 1;
        Hashtable award = new Hashtable();
        award["max_award"] = WeeklyAward[0, 2];
        award["min_award"] = WeeklyAward[last, 2];
        award["equipment_id"] = TopRewardItem;
        award["award_rank"] = WeeklyAward[last, 1];
        reply["award"] = award;
    }

    private void GetPvPTime(Hashtable reply, long now)
    {
        long inCycle = InCycle(now);
        long open = WeekSeconds - SettleSeconds;
        reply["pvp_remain_time"] = RankRemain(now);
        reply["next_cycle_remain_time"] = WeekSeconds - inCycle;
        reply["pvp_past_time"] = inCycle >= open ? inCycle - open : 0;
    }

    // The client has given the weekly reward that get_info/bind_mac offered: it is not offered again.
    private void VerifyAward(Hashtable req, Hashtable reply)
    {
        Player p = Find(req);
        if (p == null || p.PendingAwardCycle == NoCycle)
        {
            reply["rc"] = "0";
            return;
        }
        p.AwardedCycles.Add(p.PendingAwardCycle);
        p.PendingAwardCycle = NoCycle;
        reply["rc"] = "1";
    }

    // The battle-count reward: granted once a day when the server has counted at least the battles claimed.
    private void VerifyBattleTimes(Hashtable req, Hashtable reply, long now)
    {
        Player p = Find(req);
        if (p == null)
        {
            reply["rc"] = "0";
            return;
        }
        int times = IntParam(req, "times");
        long day = now / DaySeconds;
        bool ok = times > 0 && times <= p.Win + p.Draw + p.Lose && p.TimesRewardDay != day;
        if (ok)
            p.TimesRewardDay = day;
        reply["rc"] = ok ? "1" : "0";
        reply["win"] = p.Win;
        reply["draw"] = p.Draw;
        reply["lose"] = p.Lose;
    }

    // An all-time reward tier ("award_rank" = its index) reached and not yet received.
    private void GetAllTimeBonus(Hashtable req, Hashtable reply, long now)
    {
        Player p = Find(req);
        int index = IntParam(req, "award_rank");
        bool ok = p != null && index >= 0 && index < AllTimeReward.GetLength(0) && !p.AllTimeReceived.Contains(index)
            && Reached(index, IndexOf(AllTimeSorted(), p.GcId), p.AllTimeScore);
        if (ok)
            p.AllTimeReceived.Add(index);
        reply["rc"] = ok ? "1" : "0";
    }

    // Forgets the player: record, device binding and scores.
    private void Clear(Hashtable req, Hashtable reply)
    {
        Player p = Find(req);
        if (p == null)
        {
            reply["rc"] = "0";
            return;
        }
        _players.Remove(p.GcId);
        if (p.Mac != null)
            _macToGc.Remove(p.Mac);
        foreach (Dictionary<string, int> table in _weekly.Values)
            table.Remove(p.GcId);
        reply["rc"] = "1";
    }

    // --- the player's data, weekly reward ---

    private void FillInfo(Player p, Hashtable reply, long now)
    {
        Refresh(p, now);
        int cycle = Cycle(now);
        reply["gc_id"] = p.GcId;
        reply["uid"] = p.Uid;
        reply["win"] = p.Win;
        reply["lose"] = p.Lose;
        reply["draw"] = p.Draw;
        reply["scores"] = WeekScore(cycle, p.GcId);
        reply["rank"] = IndexOf(Sorted(WeekTable(cycle)), p.GcId);
        reply["power"] = p.Power;
        reply["thisweek_pvptime"] = p.WeekBattlesCycle == cycle ? p.WeekBattles : 0;
        reply["award"] = WeeklyAwardFor(p, now);
        reply["today_remain_time"] = DayRemain(now);
        reply["daily_time"] = now + DayRemain(now);
        reply["pvp_remain_time"] = RankRemain(now);
        reply["remain_recover_time"] = RecoverRemain(p, now);
        reply["remain_receive_time"] = p.ReceiveDay == now / DaySeconds ? DayRemain(now) : 0;
    }

    // The reward of the last settled week's rank, offered until verify_award; empty when there is none.
    private Hashtable WeeklyAwardFor(Player p, long now)
    {
        Hashtable award = new Hashtable();
        int settled = Closed(now) ? Cycle(now) : Cycle(now) - 1;
        if (p.AwardedCycles.Contains(settled))
            return award;
        int rank = IndexOf(Sorted(WeekTable(settled)), p.GcId) + 1;
        for (int i = 0; rank > 0 && i < WeeklyAward.GetLength(0); i++)
        {
            if (rank >= WeeklyAward[i, 0] && rank <= WeeklyAward[i, 1])
            {
                award["hc_num"] = WeeklyAward[i, 2];
                award["sc_num"] = WeeklyAward[i, 3];
                award["free_times"] = FreeBoxes(rank);
                if (rank == 1)
                    award["equipment_id"] = TopRewardItem;
                p.PendingAwardCycle = settled;
                break;
            }
        }
        return award;
    }

    private static bool Reached(int tier, int allTimeRank, int allTimeScore)
    {
        return allTimeRank >= 0 && allTimeRank + 1 <= AllTimeReward[tier, 0] && allTimeScore >= AllTimeReward[tier, 1];
    }

    // --- score ---

    // The score changes of a finished battle for both sides (the client's own scoring rule, PvPManager.computeScore).
    private static void Compute(int result, int self, int other, int selfStreak, int otherStreak,
        out int selfChange, out int otherChange, out int selfBonus, out int otherBonus)
    {
        selfChange = otherChange = selfBonus = otherBonus = 0;
        if (result == DRAW)
            return;
        if (result == LOSE)
        {
            float val = Math.Max(-ScoreClamp, Math.Min(ScoreClamp, (float)(other - self)));
            val = 51.0f - val / 10.0f;
            selfChange = -(int)val;
            if (self < ScoreThrshMin)
                selfChange = -1;
            else if (self > ScoreThrshMaxLose)
                selfChange = -(int)(ScoreScale1 * val);
            otherChange = (int)val;
            if (other < ScoreThrshMaxWin)
                otherChange = (int)(ScoreScale2 * val);
            otherBonus = Streak(otherStreak);
            otherChange += otherBonus;
        }
        else
        {
            float val = Math.Max(-ScoreClamp, Math.Min(ScoreClamp, (float)(self - other)));
            val = 51.0f - val / 10.0f;
            selfChange = (int)val;
            if (self < ScoreThrshMaxWin)
                selfChange = (int)(ScoreScale2 * val);
            selfBonus = Streak(selfStreak);
            selfChange += selfBonus;
            otherChange = -(int)val;
            if (other < ScoreThrshMin)
                otherChange = -1;
            else if (other > ScoreThrshMaxLose)
                otherChange = -(int)(ScoreScale1 * val);
        }
    }

    // The bonus of the last row the streak has reached (rows rise by _streakMin; past the last row its bonus stays).
    private static int Streak(int streak)
    {
        int bonus = 0;
        foreach (JsonData row in PvPData["_pvpWinningSteakData"])
        {
            if (streak >= (int)row["_streakMin"])
                bonus = (int)row["_streakBonus"];
        }
        return bonus;
    }

    private static int FreeBoxes(int rank)
    {
        foreach (JsonData row in PvPData["_rewardData"])
        {
            if (rank >= (int)row["_rankLow"] && rank <= (int)row["_rankHight"])
                return (int)row["_freeMboxTime"];
        }
        return 0;
    }

    private void AddScore(Player p, int cycle, int change)
    {
        Dictionary<string, int> table = WeekTable(cycle);
        int score;
        table.TryGetValue(p.GcId, out score);
        table[p.GcId] = score + change;
        p.AllTimeScore += change;
        p.Ranked = true;
    }

    private int WeekScore(int cycle, string gc)
    {
        int score;
        WeekTable(cycle).TryGetValue(gc, out score);
        return score;
    }

    private Dictionary<string, int> WeekTable(int cycle)
    {
        Dictionary<string, int> table;
        if (!_weekly.TryGetValue(cycle, out table))
        {
            table = new Dictionary<string, int>();
            _weekly[cycle] = table;
        }
        return table;
    }

    private List<KeyValuePair<string, int>> AllTimeSorted()
    {
        Dictionary<string, int> all = new Dictionary<string, int>();
        foreach (Player p in _players.Values)
        {
            if (p.Ranked)
                all[p.GcId] = p.AllTimeScore;
        }
        return Sorted(all);
    }

    // Highest score first; equal scores by id.
    private static List<KeyValuePair<string, int>> Sorted(Dictionary<string, int> table)
    {
        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(table);
        list.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key, b.Key));
        return list;
    }

    // 0-based place, -1 when not listed.
    private static int IndexOf(List<KeyValuePair<string, int>> list, string gc)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Key == gc)
                return i;
        }
        return -1;
    }

    private static ArrayList Top(List<KeyValuePair<string, int>> list, int num)
    {
        ArrayList rows = new ArrayList();
        for (int i = 0; i < list.Count && i < num; i++)
            rows.Add(new ArrayList { list[i].Key, list[i].Value });
        return rows;
    }

    // --- power and clock ---

    private static void Refresh(Player p, long now)
    {
        if (p.Power >= MaxPower)
        {
            p.RecoverFrom = now;
            return;
        }
        long n = (now - p.RecoverFrom) / PowerRecoverSeconds;
        p.Power = (int)Math.Min(MaxPower, p.Power + n);
        p.RecoverFrom += n * PowerRecoverSeconds;
        if (p.Power >= MaxPower)
            p.RecoverFrom = now;
    }

    private static long RecoverRemain(Player p, long now)
    {
        return p.Power >= MaxPower ? 0 : PowerRecoverSeconds - (now - p.RecoverFrom);
    }

    private static long DayRemain(long now)
    {
        return DaySeconds - now % DaySeconds;
    }

    // Ranking cycle: starts SettleSeconds after Monday 00:00 UTC, closes at the next Monday 00:00 UTC.
    private static int Cycle(long now)
    {
        return (int)((now - MondayOffset - SettleSeconds) / WeekSeconds);
    }

    private static long InCycle(long now)
    {
        return (now - MondayOffset - SettleSeconds) % WeekSeconds;
    }

    private static bool Closed(long now)
    {
        return InCycle(now) >= WeekSeconds - SettleSeconds;
    }

    private static long RankRemain(long now)
    {
        return Closed(now) ? 0 : WeekSeconds - SettleSeconds - InCycle(now);
    }

    // --- request ---

    // The player whose device sent the request (its gc_id, when sent, must be the account bound to it).
    private Player Find(Hashtable req)
    {
        string gc;
        if (!_macToGc.TryGetValue(Param(req, "mac_id"), out gc))
            return null;
        string sent = Param(req, "gc_id");
        return sent.Length == 0 || sent == gc ? _players[gc] : null;
    }

    private static string Param(Hashtable req, string key)
    {
        object v = req[key];
        return v != null ? v.ToString() : string.Empty;
    }

    private static int IntParam(Hashtable req, string key)
    {
        int v;
        int.TryParse(Param(req, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
        return v;
    }

    private static string NewToken()
    {
        return Guid.NewGuid().ToString("N");
    }
}
