using EnvironmentVariables;
using PropertiesManagerNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PropertiesManagerNS.Generic
{
    /// <summary>
    /// Strategy for a default output folder. Implementations return an empty string when no folder
    /// qualifies.
    /// </summary>
    public abstract class ADefaultOutputStrategy
    {
        /// <summary>
        /// Defines the Strategy pattern, determines a default output file for a given set of input files
        /// </summary>
        /// <param name="inputFiles"></param>
        /// <returns></returns>
        public abstract string getDefaultOutput(string[] inputFiles);

        /// <summary>
        /// Returns a unique name that is show to the end-user -> this is also the tostring function
        /// </summary>
        /// <returns></returns>
        public abstract string getName();

        public override string ToString()
        {
            return getName();
        }
    }

    public class SpecificOutputStrategy : ADefaultOutputStrategy
    {
        /// <summary>
        /// Stores the chosen folder as a directory property so it can be edited like other
        /// settings.
        /// </summary>
        DirectoryProperty dirProperty = new DirectoryProperty("", "Directory", "Select the default directory path that should be used");

        public SpecificOutputStrategy(string dir)
        {
            this.dirProperty.set(dir);
        }

        public SpecificOutputStrategy()
        {
        }

        public override string getDefaultOutput(string[] inputFiles)
        {
            string dir = dirProperty.get();
            // Returns a folder only when it is set and checkDestination accepts it; otherwise
            // returns an empty string.
            if (!String.IsNullOrEmpty(dir) && FileUtil.checkDestination(dir, true))
                 return dir;
            else 
                return "";            
        }

        public override string getName()
        {
            return "Specific Directory";
        }
    }
    
    public class InputOutputStrategy : ADefaultOutputStrategy
    {
        public override string getDefaultOutput(string[] inputFiles)
        {
            // we use the first valid directory (in sorted order) of the input files as a default directory
            HashSet<string> dirs = new HashSet<string>();
            // The HashSet removes duplicates when several input files share a folder.
            foreach (string file in inputFiles)
                dirs.Add(FileUtil.getDirectory(file));

            // Sorted so the choice does not depend on the input order. For example, with folders
            // D:\b and C:\a, C:\a is tried first.
            string[] dirArray = dirs.OrderBy(x => x).ToArray();

            string defaultDir = "";
            // Stops at the first folder that passes. An empty input gives an empty string.
            for (int i = 0; i < dirArray.Length && String.IsNullOrEmpty(defaultDir); i++)
            {
                if (FileUtil.checkDestination(dirArray[i], true))
                    defaultDir = dirArray[i];
            }

            return defaultDir;
        }

        public override string getName()
        {
            return "Output where Input is";
        }
    }


}
