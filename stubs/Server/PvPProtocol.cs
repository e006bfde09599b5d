// Stand-in part of the game's PvP/backend server (not rebuilt): the protocol's encoding as the client's HttpMeta writes it — JSON, then Base64 of its UTF-8 bytes, then each Base64 character swapped through the pair of character sets HttpManager holds — read back for requests and written the same way for replies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal static class PvPProtocol
{
    // The two character sets of the protocol (HttpManager's CHAR_SET_FIRST/CHAR_SET_SECOND): the sender
    // writes FIRST[i] as SECOND[i]; characters in neither set (digits, '=') pass unchanged.
    private const string CharSetFirst = "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz";
    private const string CharSetSecond = "._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK";

    private static readonly Dictionary<char, char> s_Encode = new Dictionary<char, char>();
    private static readonly Dictionary<char, char> s_Decode = new Dictionary<char, char>();

    static PvPProtocol()
    {
        for (int i = 0; i < CharSetFirst.Length; i++)
        {
            s_Encode[CharSetFirst[i]] = CharSetSecond[i];
            s_Decode[CharSetSecond[i]] = CharSetFirst[i];
        }
    }

    // The request's parameters (method, gc_id, mac_id, version and the operation's own), or null when the
    // text is not in the protocol's encoding.
    public static Hashtable Decode(string input)
    {
        try
        {
            string base64 = Swap(input, s_Decode);
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            return MiniJSON.jsonDecode(json) as Hashtable;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    public static string Encode(Hashtable reply)
    {
        string json = MiniJSON.jsonEncode(reply);
        return Swap(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)), s_Encode);
    }

    private static string Swap(string text, Dictionary<char, char> map)
    {
        StringBuilder sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            char m;
            sb.Append(map.TryGetValue(c, out m) ? m : c);
        }
        return sb.ToString();
    }
}
