using System;
using System.Collections;

namespace Castlevania_OoS
{
    /// <summary>
    /// This class handles the wrapping of a given string ,with specifield wordLength
    /// </summary>
  public sealed class WordWrap
  {
    private WordWrap()
    {
    }

    /// <summary>
    /// The input is trimmed, then split after each space or '\n', with the separator kept at the
    /// end of its token. For example, "ab cd\nef" gives "ab ", "cd\n", "ef". An empty string gives
    /// one empty token.
    /// </summary>
    private static ArrayList Tokenize(String InputString) 
    {
      //trim to remove \n 0x0a
      InputString = InputString.Trim();
      //increase the cap to 10
      ArrayList Tokens = ArrayList.Synchronized(new ArrayList(10));
      int i,j = 0;
      for(i = 0; i < InputString.Length; ++i) 
      {
        //' ' is whitespace and '\n' is newline , we use newline to force creation of a new lin .
        if (InputString[i] == ' ' || InputString[i] =='\n') 
        {
          // Found end of a token
          Tokens.Add(InputString.Substring(j,i+1-j));
          j = i + 1;
        }
      }
      Tokens.Add(InputString.Substring(j,InputString.Length - j));
      return Tokens;
    }

    /// <summary>
    /// Splits a string too wide for one line character by character. At each overflow it breaks
    /// after the last '@' in the current piece, else after the last '.', else before the character
    /// that overflowed. The remainder is always added as the last line.
    /// </summary>
    private static ArrayList WrapWord(int WrapWidth, string InputString, DashFont font)
    {
        int i;
        ArrayList Lines = ArrayList.Synchronized(new ArrayList(10));      
	
        int j = 0;
        for(i = 0; i <= InputString.TrimEnd().Length ; ++i)
        {
	        string t = InputString.Substring(j, i-j);
	        int w = font.stringWidth(t);
	        if ( w > WrapWidth)
	        {
	            // we are over width limit and need to wrap .
                // but we try for stopping with a '.'or'@' first
		        int m = InputString.LastIndexOf('.',i-1);
		        int j1 = InputString.LastIndexOf('@',i-1);
		        // '@' is preferred over '.'. A mark that is the overflowing character itself is
		        // not used.
		        if (j1 >= j && j1 < i-1)
		        {
	                Lines.Add(InputString.Substring(j,j1+1-j));
			        j = j1 + 1;
		        }
		        else if (m >= j && m < i-1)
                {
			        Lines.Add(InputString.Substring(j, m+1-j));
			        j = m + 1;
                }
		        else 
		        {
			        Lines.Add(InputString.Substring(j, (i-1)-j));
			        // j lands on the character that overflowed, so it starts the next line.
			        j = (i-1);
		        }    
            }
        }
        Lines.Add(InputString.Substring(j, InputString.Length-(j)));
        return Lines;
  }

  /// <summary>
  /// Fills lines greedily token by token. A token that does not fit starts a new line. A token too
  /// wide even for an empty line is split by WrapWord. A token ending in '\n' forces a break.
  /// </summary>
  public static String[] WrapString(int WrapWidth,String InputString , DashFont font)
  {
      //we tokenize reading wach line at a time
      ArrayList Tks;
      Tks = Tokenize(InputString);
      ArrayList Wraps;
      //we further wrap it by reading eac character
      //size increased to 10
      ArrayList Lines = ArrayList.Synchronized(new ArrayList(10));
      int i, j;

        i = 0;
        string curr = "";
        string tk = "";
      int tkCount = 0;
      for (i = 0; i < Tks.Count; ++i) {
        tk = (string)Tks[i];
        int w = font.stringWidth(curr+tk);

        if ( w > WrapWidth)
        {
	        // Wrap line by words if not empty, otherwise wrap given word
	        if (tkCount == 0)
	        {
                //we are reading the string character by character
		        Wraps = WrapWord(WrapWidth, curr+tk,font);
		        for(j=0; j < Wraps.Count - 1; ++j)
		        {
			        Lines.Add(((string)Wraps[j]).Trim());
		        }
		        // The last wrapped piece stays open so later tokens can join it. tkCount 1 makes
		        // the next overflow flush it instead of splitting again.
		        curr = (string) Wraps[Wraps.Count- 1];
		        tkCount = 1;
		        if ((tk.Length > 0) && (tk[tk.Length - 1] == '\n'))
		        {
		            Lines.Add(curr.Trim());
		            curr = "";
		            tkCount = 0;
		        }
	        }
	        else
	        {
                //we are reading the string in chunks
                Lines.Add(curr.Trim());	//we trim the white spaces as well as to remove 0x0a(nextline ) character
		        curr = "";
		        tkCount = 0;
		        // The same token is retried on the now-empty line.
		        --i;
	        }
        }
        else 
        {
	        // we add characters but treat 0x0a as nextline character .
            curr += tk;tkCount++;
            if ((tk.Length > 0) && (tk[tk.Length - 1] == '\n'))
            {
                // The trailing '\n' is dropped before trimming.
                Lines.Add(curr.Substring(0, curr.Length - 1).Trim());
                curr = "";
                tkCount = 0;
            }
        }
      }
      // Always added, even when empty, so the result has at least one line.
      Lines.Add(curr.Trim());
        String[] e = new string[Lines.Count];
        for (i = 0; i < Lines.Count; ++i) //convert array->Listto simple array
		e[i] = (string)Lines[i];
      return e;
  }
  }
}
