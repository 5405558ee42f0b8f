    /*
     * Holds one note: its start tick, its length (default 960), its MIDI pitch (default 60) and an
     * optional node. End is derived, so start 480 with length 960 ends at 1440. Destroy notifies
     * the Destroyed subscribers first and then clears the node reference.
     */
    using System;

    public class Note
    {
        public int start;
        public int End { get {return start + length;} }
        
        public int midi = 60;
        public int length = 960;
        
        public Node node;

        public event Action<Note> Destroyed;
        
        public void Destroy()
        {
            Destroyed.Dispatch(this);
            node = null;
        }
    }
