/*
 * Stores named console variables, each holding both a float and a string value, and replays text
 * commands against them. The GlobalVarCrookedZone classes are indexers that forward reads and
 * writes by name to StateGlobalVars, so callers can write Boolean["x"] = true. Variable names are
 * lowercased on every lookup and store, which makes them case-insensitive. Saving writes each
 * writable variable as a "name value" line, and loading feeds each line back through UserCommand,
 * so a saved line takes effect only if its variable or command is already registered when it is
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StreamUtils;

namespace GlobalVarCrookedZone
{
    /// <summary>
    /// Each of these four wrappers holds its owner and maps its indexer to that owner's typed Get
    /// and Set, so a missing name reads as false, 0 or an empty string and is not created.
    /// </summary>
    public class Boolean
    {
        private StateGlobalVars cs;
        public Boolean( StateGlobalVars cs )
        {
            this.cs = cs;
        }
        public bool this[ string name ]
        {
            get { return cs.GetBool( name ); }
            set { cs.SetBool( name, value ); }
        }
    }
    public class Single
    {
        private StateGlobalVars cs;
        public Single( StateGlobalVars cs )
        {
            this.cs = cs;
        }
        public float this[ string name ]
        {
            get { return cs.GetFloat( name ); }
            set { cs.SetFloat( name, value ); }
        }
    }
    public class Int
    {
        private StateGlobalVars cs;
        public Int( StateGlobalVars cs )
        {
            this.cs = cs;
        }
        public int this[ string name ]
        {
            get { return cs.GetInt( name ); }
            set { cs.SetInt( name, value ); }
        }
    }
    public class String
    {
        private StateGlobalVars cs;
        public String( StateGlobalVars cs )
        {
            this.cs = cs;
        }
        public string this[ string name ]
        {
            get { return cs.GetString( name ); }
            set { cs.SetString( name, value ); }
        }
    }
}
public sealed class StateGlobalVars : IGameState
{
    public GlobalVarCrookedZone.Boolean     Boolean;
    public GlobalVarCrookedZone.Single      Single;
    public GlobalVarCrookedZone.Int         Integer;
    public GlobalVarCrookedZone.String      String;

    /// <summary>
    /// Keyed by lowercased name; ConsoleVar keeps value and strValue side by side, and the STRING
    /// or FLOAT flag picks which one is printed and saved.
    /// </summary>
    private Dictionary<string, ConsoleVar>      vars = new Dictionary<string, ConsoleVar>();
    private Dictionary<string, ConsoleCommand>  cmds = new Dictionary<string, ConsoleCommand>();

    /// <summary>
    /// Holds the tokens after the name from the latest UserCommand and is cleared at the start of
    /// each call.
    /// </summary>
    private List<string> cmd_args = new List<string>();

    public StateGlobalVars()
    {
        ConnectProperties();

		SetDefaults();

        RegisterReader( 1, Reader_V1 );

        RegisterWriter( 1, Writer_V1 );
    }

    private void Reader_V1( System.IO.Stream Stream )
    {
        // Each record is one command line such as "volume 0.5"; a line naming no registered
        // variable or command is ignored.
        int count = Stream.ReadInt32();
        if( count > 0 )
        {
            for( int i = 0; i < count; i++ )
            {
                UserCommand( Stream.ReadUTF8String() );
            }
        }
    }

    private void Writer_V1( System.IO.Stream Stream )
    {
        // The count prefix comes before the entries, so a first pass counts them with the same
        // NOWRITECFG and READONLY filters that the second pass uses; the two sets of filters must
        // stay identical or the reader will misread the stream.
        int count = 0;
        foreach( KeyValuePair<string, ConsoleVar> kvp in vars )
        {
            if( ( kvp.Value.flags & ConsoleVarFlags.NOWRITECFG ) == ConsoleVarFlags.NOWRITECFG )
            {
                continue;
            }
            if( ( kvp.Value.flags & ConsoleVarFlags.READONLY ) == ConsoleVarFlags.READONLY )
            {
                continue;
            }
            count++;
        }
        Stream.WriteInt32( count );
        if( count > 0 )
        {
            foreach( KeyValuePair<string, ConsoleVar> kvp in vars )
            {
                if( ( kvp.Value.flags & ConsoleVarFlags.NOWRITECFG ) == ConsoleVarFlags.NOWRITECFG )
                {
                    continue;
                }
                if( ( kvp.Value.flags & ConsoleVarFlags.READONLY ) == ConsoleVarFlags.READONLY )
                {
                    continue;
                }
                if( ( kvp.Value.flags & ConsoleVarFlags.STRING ) == ConsoleVarFlags.STRING )
                {
                    Stream.WriteUTF8String( kvp.Key + ' ' + kvp.Value.strValue );
                }
                else
                {
                    // Non-string values are saved with at most three decimals, so 0.12345 is
                    // stored as 0.123 and reloads that way.
                    Stream.WriteUTF8String( kvp.Key + ' ' + kvp.Value.value.ToString( "0.###" ) );
                }
            }
        }
    }

    /// <summary>
    /// Clearing also drops every command registered through AddCommand and every variable besides
    /// these three.
    /// </summary>
    public override void SetDefaults()
    {
        cmds.Clear();
        vars.Clear();

        SetVar( "volume", "1.0", ConsoleVarFlags.FLOAT );
        // The language is kept as the enum's integer in string form under the STRING flag.
        SetVar( "language", Convert.ToString( (int)MainController.BuildOptions.DefaultLanguage ), ConsoleVarFlags.STRING );
        SetVar( "TutorialStage", "0", ConsoleVarFlags.FLOAT );
    }

    public void AddCommand( string name, System.Action callback, ConsoleVarFlags flags )
    {
        // Lowercased to match Execute, which receives the lowercased token from UserCommand;
        // adding a name again replaces its callback and flags.
        name = name.ToLower();
        ConsoleCommand cmd = null;
        if( cmds.TryGetValue( name, out cmd ) )
        {
            cmd.function = callback;
            cmd.flags = flags;
        }
        else
        {
            cmd = new ConsoleCommand();
            cmd.function = callback;
            cmd.flags = flags;
            cmds.Add( name, cmd );
        }
    }

    public void SetVar( string name, string value, ConsoleVarFlags flags )
    {
        ConsoleVar var = null;
        name = name.ToLower();
        // An existing variable keeps its first default; a value that does not parse as a float
        // leaves value at 0, while strValue keeps the text.
        if( vars.TryGetValue( name, out var ) )
        {
            float.TryParse( value, out var.value );
            var.strValue = value;
            // Nonzero flags merge with the old ones, and FLOAT wins a clash: a STRING variable set
            // through SetFloat becomes FLOAT, while SetString on a FLOAT variable keeps it FLOAT.
            // Passing 0 leaves the flags set to 0.
            if( flags != 0 )
            {
                flags = var.flags | flags;
                if( ( flags & ConsoleVarFlags.FLOAT ) == ConsoleVarFlags.FLOAT )
                {
                    flags &= ~ConsoleVarFlags.STRING;
                }
                if( ( flags & ConsoleVarFlags.STRING ) == ConsoleVarFlags.STRING )
                {
                    flags &= ~ConsoleVarFlags.FLOAT;
                }
            }
            var.flags = flags;
        }
        else
        {
            var = new ConsoleVar();
            float.TryParse( value, out var.value );
            // The first value given becomes the default that UserCommand reports.
            var.defValue = var.value;
            var.strValue = value;
            var.strDefValue = var.strValue;
            var.flags = flags;
            vars.Add( name, var );
        }
    }

    private ConsoleVar FindVar( string name )
    {
        ConsoleVar var = null;
        if( vars.TryGetValue( name.ToLower(), out var ) )
        {
            return var;
        }
        return null;
    }

    private bool Execute( string cmdName )
    {
        ConsoleCommand cmd = null;
        if( cmds.TryGetValue( cmdName, out cmd ) )
        {
            cmd.function();
            return true;
        }
        return false;
    }

    public bool UserCommand( string txt )
    {
        ConsoleVar      var         = null;
        string          name        = null;
        string          result      = string.Empty;
        bool            handled     = false;

        txt = txt.Trim();
        if( txt == string.Empty )
        {
            return false;
        }
        cmd_args.Clear();
        // A null separator array splits on whitespace and RemoveEmptyEntries drops the gaps, so "
        // volume   0.5 " gives ["volume", "0.5"].
        string[] vals = txt.Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
        for( int i = 1; i < vals.Length; i++ )
        {
            cmd_args.Add( vals[ i ] );
        }
        name = vals[ 0 ].ToLower();
        var = FindVar( name );
        if( var != null )
        {
            handled = true;
            // A lone name prints the current value and, unless the variable is READONLY, its
            // default.
            if( vals.Length == 1 )
            {
                //print variable
                result += name + " is ";
                if( ( var.flags & ConsoleVarFlags.STRING ) == ConsoleVarFlags.STRING )
                {
                    result += var.strValue + ".";
                }
                else
                {
                    result += var.value.ToString( "0.###" ) + ".";
                }

                if( ( var.flags & ConsoleVarFlags.READONLY ) != ConsoleVarFlags.READONLY )
                {
                    result += " Default value is ";
                    if( ( var.flags & ConsoleVarFlags.STRING ) == ConsoleVarFlags.STRING )
                    {
                        result += var.strDefValue + ".";
                    }
                    else
                    {
                        result += var.defValue.ToString( "0.###" ) + ".";
                    }
                }
                Print( result );
            }
            else if( ( var.flags & ConsoleVarFlags.READONLY ) == ConsoleVarFlags.READONLY )
            {
                Print( name + " is write protected" );
            }
            else
            {
                // A FLOAT variable takes only the first argument; a variable with neither the
                // FLOAT nor the STRING flag is left unchanged but still counts as handled.
                if( ( var.flags & ConsoleVarFlags.FLOAT ) == ConsoleVarFlags.FLOAT )
                {
                    //set variable
                    SetVar( name, vals[ 1 ], var.flags );
                    Print( name + " is set to " + vals[ 1 ] + "." );
                }
                else if( ( var.flags & ConsoleVarFlags.STRING ) == ConsoleVarFlags.STRING )
                {
                    //set variable string
                    result = string.Empty;
                    // Arguments are rejoined with single spaces, so "title a   b" stores "a b".
                    for( int i = 1; i < vals.Length; i++ )
                    {
                        result += vals[ i ] + ' ';
                    }
                    result = result.TrimEnd();
                    SetVar( name, result, var.flags );
                    Print( name + " is set to " + result + "." );
                }
            }
        }

        // Runs even when a variable matched, so a name registered as both a variable and a command
        // does both.
        if( Execute( name ) )
        {
            handled = true;
        }

        return handled;
    }

    public void Print( string Input )
    {
        Debug.Log( Input );
    }

    private void ConnectProperties()
    {
        Boolean = new GlobalVarCrookedZone.Boolean( this );
        Single = new GlobalVarCrookedZone.Single( this );
        Integer = new GlobalVarCrookedZone.Int( this );
        String = new GlobalVarCrookedZone.String( this );
    }

    /// <summary>
    /// Any nonzero value reads as true; like the other getters, a missing name returns the empty
    /// value without creating a variable.
    /// </summary>
    internal bool GetBool( string name )
    {
        ConsoleVar var = FindVar( name );
        if( var != null )
        {
            return var.value != 0;
        }
        return false;
    }
    internal void SetBool( string name, bool value )
    {
        // Stored as "1" or "0" with FLOAT, which also turns a STRING variable into FLOAT through
        // SetVar's flag merge.
        SetVar( name, value ? "1" : "0", ConsoleVarFlags.FLOAT );
    }
    internal float GetFloat( string name )
    {
        ConsoleVar var = FindVar( name );
        if( var != null )
        {
            return var.value;
        }
        return 0f;
    }
    internal void SetFloat( string name, float value )
    {
        SetVar( name, value.ToString(), ConsoleVarFlags.FLOAT );
    }
    internal int GetInt( string name )
    {
        ConsoleVar var = FindVar( name );
        if( var != null )
        {
            // The cast truncates toward zero, so 2.9 reads as 2 and -2.9 as -2.
            return (int)var.value;
        }
        return 0;
    }
    internal void SetInt( string name, int value )
    {
        SetVar( name, value.ToString(), ConsoleVarFlags.FLOAT );
    }
    internal string GetString( string name )
    {
        ConsoleVar var = FindVar( name );
        if( var != null )
        {
            return var.strValue;
        }
        return string.Empty;
    }
    internal void SetString( string name, string value )
    {
        SetVar( name, value, ConsoleVarFlags.STRING );
    }
}

/// <summary>
/// Both representations are filled on every SetVar, whichever flag the variable has.
/// </summary>
class ConsoleVar
{
    public ConsoleVarFlags flags;
    public float value;
    public float defValue;
    public string strValue = string.Empty;
    public string strDefValue = string.Empty;
}

class ConsoleCommand
{
    public System.Action            function;
    public ConsoleVarFlags          flags;
}
