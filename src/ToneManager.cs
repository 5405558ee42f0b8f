/*
 * Tracks the current key as a tonic pitch class plus a scale, publishes it through PropertyStore
 * values and derives the MIDI notes that belong to it. Awake builds the scale lookup and
 * transformers, subscribes to level loads and fills the fixed note lists. A level load copies the
 * level's tonic and scale directly. SetTonic and SetScale first hand a prepared transformer to the
 * node manager's TransformNodes. Every path ends in UpdateKey, which rebuilds the key name and the
 * in-range scale notes that GetRandomNote uses to bound its picks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MonsterLove.Data;
using UnityEngine;

public enum Notes
{
    C,
    Cs,
    D,
    Ds,
    E,
    F,
    Fs,
    G,
    Gs,
    A,
    As,
    B,
}

public class ToneManager : MonoBehaviour
{
    public const int C0 = 24;
    public const int C1 = 36;
    public const int C2 = 48;
    public const int C3 = 60;
    public const int C4 = 72;
    public const int C5 = 84;
    public const int C6 = 96;
    public const int C7 = 108;
    public const int C8 = 120;
    
    /// <summary>
    /// Scale notes stay within these bounds shifted up by the tonic; for tonic D (2), TonicMin and
    /// TonicMax are 38 and 98.
    /// </summary>
    public const int RANGE_MIN = 36;
    public const int RANGE_MAX = 96;
    
    public PropertyStore<Notes> tonic = new PropertyStore<Notes>(Notes.C);
    public PropertyStore<Scales> scale = new PropertyStore<Scales>(Scales.Major);
    
    public PropertyStore<string> key = new PropertyStore<string>("C");
    public PropertyStore<List<int>> scaleMidi = new PropertyStore<List<int>>();
    /// <summary>
    /// Filled in Awake with every note from 36 to 107, 72 in all.
    /// </summary>
    public PropertyStore<List<int>> allNotes = new PropertyStore<List<int>>(new List<int>());
    /// <summary>
    /// Filled with 36 to 39; percussion tracks pick only from these four.
    /// </summary>
    public PropertyStore<List<int>> percNotes = new PropertyStore<List<int>>(new List<int>());

    private ScaleTransform scaleTransformer;
    private TonicTransform tonicTransformer;
    
    private LevelManager levelManager;

    private NodeManager nodeManager;

    private Dictionary<Scales,ScaleConfig> lookup;

    private StringBuilder keyBuilder;
    
    void Awake()
    {
        lookup = new Dictionary<Scales, ScaleConfig>();
        lookup.Add(Scales.Atonal,new ScaleAtonal());
        lookup.Add(Scales.Major, new ScaleMajor());
        lookup.Add(Scales.Minor, new ScaleMinor());
        lookup.Add(Scales.MajorPentatonic, new ScaleMajorPentatonic());
        lookup.Add(Scales.MinorPentatonic, new ScaleMinorPentatonic());

        tonicTransformer = new TonicTransform();
        scaleTransformer = new ScaleTransform(FindConfig);

        levelManager = Main.GetManager<LevelManager>();
        levelManager.LevelLoaded += OnLevelLoaded;

        nodeManager = Main.GetManager<NodeManager>();

        keyBuilder = new StringBuilder(3);
        
        // Created once and reused: UpdateKey clears and refills this same list and assigns it
        // back.
        scaleMidi.Value = new List<int>(127);

        for (int i = RANGE_MIN; i <= RANGE_MAX + 11; i++)
        {
            allNotes.Value.Add(i);
        }
        
        for (int i = RANGE_MIN; i < RANGE_MIN +4; i++)
        {
            percNotes.Value.Add(i);
        }
    }

    void OnLevelLoaded()
    {
        LevelMetaData meta = levelManager.CurrentLevel;

        tonic.Value = meta.Tonic;
        scale.Value = meta.Scale;
        
        UpdateKey();
    }
    
    public void SetTonic(Notes newTonic)
    {
        if (tonic.Value != newTonic)
        {
            // Prepare receives the old tonic, so it must run before tonic.Value is overwritten.
            tonicTransformer.Prepare(tonic.Value,newTonic);

            tonic.Value = newTonic;
            
            nodeManager.TransformNodes(tonicTransformer);

            UpdateKey();
        }
    }

    public void SetScale(Scales newScale)
    {
        if (scale.Value != newScale)
        {
            scale.Value = newScale;
            
            // Unlike the tonic path, this runs after the new scale is stored, so the transformer
            // sees only the new scale and the current tonic.
            scaleTransformer.Prepare(scale.Value,tonic.Value);
            
            nodeManager.TransformNodes(scaleTransformer);
            
            UpdateKey();
        }
    }

    void UpdateKey()
    {
        keyBuilder.Remove(0, keyBuilder.Length);

        // Enum names are used as they stand, so tonic A with Minor gives "Am" and tonic Fs with
        // Major gives "Fs". Only Minor gets a suffix.
        keyBuilder.Append(tonic.Value.ToString());
        
        if (scale.Value == Scales.Minor)
        {
            keyBuilder.Append("m");
        }

        key.Value = keyBuilder.ToString();
        
        List<int> notes = scaleMidi.Value;
        notes.Clear();
        
        int tonicMidi = (int) tonic.Value + C0;
        
        ScaleConfig config = lookup[scale.Value];
        
        // Octave roots start at tonic + 24 and step by 12, so for tonic D they run 26, 38 … 98.
        // Candidates outside TonicMin to TonicMax are skipped.
        for (int octave = tonicMidi; octave <= TonicMax; octave+=12)
        {
            for (int i = 0; i < config.pattern.Length; i++)
            {
                int candidate = octave + (int) config.pattern[i];
                
                if (candidate >= TonicMin && candidate <= TonicMax)
                {
                    notes.Add(candidate);
                }
            }
        }

        scaleMidi.Value = notes;
    }

//the min/max of the scale in the current tonic
    public int TonicMin
    {
        get { return RANGE_MIN + (int)tonic.Value; }
    }
    
    public int TonicMax
    {
        get { return RANGE_MAX + (int)tonic.Value; }
    }

    public int GetRandomNote(Cadence.Track track)
    {
        if (track.IsPercussion)
        {
            return percNotes.Value[UnityEngine.Random.Range(0, percNotes.Value.Count)];
        }
        
        int noteSum = 0;
        int trackNodeCount = 0;

        Node node;
        for (int i = 0; i < nodeManager.Nodes.Count; i++)
		{
            node = nodeManager.Nodes[i];
            if(node.Track == track)
            {
                trackNodeCount++;
                noteSum += node.GetNote();
            }
        }

        // Averages the notes of this track's nodes, falling back to C3 (60) when there are none;
        // for example, notes 60 and 66 give 63.
        int avg = trackNodeCount>0 ? Mathf.RoundToInt(noteSum / (float)trackNodeCount) : C3;
        
        
        int baseTonic = C7 + (int) tonic.Value;

        // Steps down from C7 plus the tonic by octaves until within 6 of the average. For tonic C
        // and average 63 it tries 108, 96, 84 and 72, then stops at 60.
        while (Mathf.Abs(baseTonic- avg) > 6)
        {
            baseTonic -= 12;
            if (baseTonic < 0 )
            {
                UnityEngine.Debug.LogError(string.Format("Could not find nearest tonic for the avg note {0} in the key of {1} {2} please check the algorithm for errors", avg, tonic.Value, scale.Value));
                baseTonic = C3 + (int) tonic.Value;
                break;
            }
        }

        // Major uses the major pentatonic and Minor the minor pentatonic; every other scale also
        // falls back to the major pentatonic.
        Scales type = Scales.MajorPentatonic;

        switch (scale.Value)
        {
            case Scales.Major: type = Scales.MajorPentatonic; break;
            case Scales.Minor: type = Scales.MinorPentatonic; break;
        }
        
        ScaleConfig config = lookup[type];

        Intervals pick = config.pattern[UnityEngine.Random.Range(0, config.pattern.Length)];

        int upOrDown = UnityEngine.Random.value > 0.5f ? 12 : 0;

        int noteNum = baseTonic + (int)pick - upOrDown ;

        if (scaleMidi.Value.Count > 0)
        {
            // Treats the first and last entries as the range ends and moves the note into them by
            // octaves. With an empty list the note is returned unshifted.
            int lowestNote = scaleMidi.Value[0];
            int highestNote = scaleMidi.Value[scaleMidi.Value.Count - 1];
        
            while (noteNum < lowestNote)
            {
                noteNum += 12;
            }
        
            while (noteNum > highestNote)
            {
                noteNum -= 12;
            }    
        }
    
        return noteNum;
    }

    public Notes GetRandomTonic()
    {
        return (Notes)UnityEngine.Random.Range(0,12);
    }

    public static Notes CovertMidiToNote(int midi)
    {
        // Example: 62 gives 2 (D).
        midi = ((midi % 12) + 12) % 12;
        // Notes outside 36..96 keep their own pitch class, and negative values wrap into 0..11.
        return (Notes)midi;
    }
    
    public Scales GetRandomScale()
    {
        return UnityEngine.Random.value > 0.5f? Scales.Major : Scales.Minor;
    }

    ScaleConfig FindConfig(Scales scale)
    {
        return lookup[scale];
    }
    
    public static int GetTonicBelow(int midiNote, Notes tonic)
    {
        //divide into an octave, if we would be 'rounding up' then go down an octave
        int octaveAtOrBelow = Mathf.FloorToInt(midiNote/12);
        
        // Example: note 62 with tonic E (4): 62 / 12 is 5 and 2 < 4, so the octave drops to 4 and
        // the result is 52. A note already on the tonic returns itself.
        if (midiNote %12 < (int) tonic)
        {
            octaveAtOrBelow--;
        }

        return octaveAtOrBelow*12+(int)tonic;
    }

    public static int GetTonicAbove(int midiNote, Notes tonic)
    {
        int octaveAtOrAbove = Mathf.CeilToInt(midiNote / 12);
        
        // Example: note 62 with tonic C: 2 > 0 raises the octave from 5 to 6, giving 72; with
        // tonic E the result is 64.
        if (midiNote % 12 > (int)tonic)
        {
            octaveAtOrAbove++;
        }
        
        return octaveAtOrAbove * 12 + (int)tonic;
    }
}
