/*
 * Holds a dotted four-part address as four bytes and converts it to and from text.
 */
namespace Fendavex.RundownExperiment.Objectives.C1
{
     public struct pC1ReactorIP
     { 
        public byte first, second, third, fourth;
        public string IP { 
            get => $"{first}.{second}.{third}.{fourth}";
            // Only a non-null string with exactly four parts is applied, otherwise the bytes keep
            // their values; a part that fails to parse as a byte, such as "300", becomes 0.
            set
            {
                if (value != null)
                {
                    var parts = value.Split('.');
                    if (parts.Length == 4)
                    {
                        byte.TryParse(parts[0], out first);
                        byte.TryParse(parts[1], out second);
                        byte.TryParse(parts[2], out third);
                        byte.TryParse(parts[3], out fourth);
                    }
                }
            } 
        }
        public override string ToString()
        { 
            return IP;
        }
     }
}
