    /// <summary>
    /// Holds an event NPC's identity strings plus a runtime BaseClass reference, and writes or
    /// reads the four strings through an ES2 writer or reader.
    /// </summary>
    public class EventNpcData
    {
        public EventNpcData(string id, string nm, string lastName, string portrait)
        {
            IdName = id;
            Name = nm;
            LastName = lastName;
            PortraitImage = portrait;
        }

        public string IdName { get; private set; }
        public string Name { get; private set; }
        public string LastName { get; private set; }
        public string PortraitImage { get; private set; }

        public BaseClass Character { get; set; }

        /// <summary>
        /// The strings are written in a fixed order that LoadData must read back in exactly the
        /// same order. Character is not saved.
        /// </summary>
        public void SaveData(ES2Writer writer)
        {
            writer.Write<string>(IdName);
            writer.Write<string>(Name);
            writer.Write<string>(LastName);
            writer.Write<string>(PortraitImage);
        }

        public void LoadData(ES2Reader reader)
        {
            IdName = reader.Read<string>();
            Name = reader.Read<string>();
            LastName = reader.Read<string>();
            PortraitImage = reader.Read<string>();
        }
    }
