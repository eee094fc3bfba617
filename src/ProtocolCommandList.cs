/*
 * Keeps a table of protocol command definitions and answers lookups by command code. A static
 * constructor fills a built-in table. If a Command.cfg file exists in the current working
 * directory, it also parses that file line by line into a second table. GetProtocolCommand
 * searches the file table first and the built-in table second, so a file entry overrides a
 * built-in one with the same code, while codes missing from the file still resolve. Both tables
 * are set once, when the type is initialised, and are only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;

namespace Custom.DemoSF
{
    public static class ProtocolCommandList
    {
        private const string COMMANDS_FILE_NAME = "Command.cfg";
        private const int DEFAULT_RX_TIMEOUT = 7;//Seconds

        /// <summary>
        /// Set only when the file yields at least one valid line; otherwise it stays null and
        /// lookups fall through to the built-in table.
        /// </summary>
        private static ProtocolCommand[] externalList;
        private static ProtocolCommand[] internalList;

        /// <summary>
        /// Runs once, before the first lookup, so the file is read only then and later edits to
        /// Command.cfg need a restart.
        /// </summary>
        static ProtocolCommandList()
        {
            // Lookup is a linear scan, so entry order only matters if a code appears twice: the
            // earlier entry wins.
            internalList = new ProtocolCommand[]{
                new ProtocolCommand("1001",10,false,7),
                new ProtocolCommand("1002",36,true,7),
                new ProtocolCommand("1003",61,false,7),
                new ProtocolCommand("1004",88,false,7),
                new ProtocolCommand("1005",32,false,7),
                new ProtocolCommand("1006",32,false,7),
                new ProtocolCommand("1007",14,false,7),
                new ProtocolCommand("1008",10,false,7),
                new ProtocolCommand("1009",2,false,7),
                new ProtocolCommand("1010",11,false,7),
                new ProtocolCommand("1011",2,false,7),
                new ProtocolCommand("1012",1,false,7),
                new ProtocolCommand("1013",32,false,7),
                new ProtocolCommand("1015",40,true,7),
                new ProtocolCommand("1104",8,false, 7),
                new ProtocolCommand("1105",9,false, 7),
                new ProtocolCommand("1109",5,false, 7),
                new ProtocolCommand("1209",6,false, 7),
                new ProtocolCommand("1270",0,false, 7),
                new ProtocolCommand("2001",1,false, 7),
                new ProtocolCommand("2002",0,false, 7),
                new ProtocolCommand("2003",0,false, 7),
                new ProtocolCommand("2005",0,false, 7),
                new ProtocolCommand("2006",0,false, 7),
                new ProtocolCommand("2102",0,false, 7),
                new ProtocolCommand("2103",0,false, 7),
                new ProtocolCommand("2201",0,false, 7),
                new ProtocolCommand("3001",0,false, 7),
                new ProtocolCommand("3002",0,false, 7),
                new ProtocolCommand("3003",0,false, 7),
                new ProtocolCommand("3004",10,false, 7),
                new ProtocolCommand("3005",10,false, 7),
                new ProtocolCommand("3006",10,false, 7),
                new ProtocolCommand("3007",10,false, 7),
                new ProtocolCommand("3008",0,false, 7),
                new ProtocolCommand("3009",0,false, 7),
                new ProtocolCommand("3010",0,false, 7),
                new ProtocolCommand("3011",0,false, 7),
                new ProtocolCommand("3012",0,false, 7),
                new ProtocolCommand("3013",0,false, 7),
                new ProtocolCommand("3014",0,false, 7),
                new ProtocolCommand("3015",0,false, 7),
                new ProtocolCommand("3016",0,false, 7),
                new ProtocolCommand("3017",0,false, 7),
                new ProtocolCommand("3020",0,false, 7),
                new ProtocolCommand("3021",0,false, 7),
                new ProtocolCommand("3022",0,false, 7),
                new ProtocolCommand("3101",0,false, 7),
                new ProtocolCommand("3116",0,false, 7),
                new ProtocolCommand("4001",0,false, 7),
                new ProtocolCommand("4002",0,false, 7),
                new ProtocolCommand("4003",0,false, 7),
                new ProtocolCommand("4004",0,false, 7),
                new ProtocolCommand("4005",0,false, 7),
                new ProtocolCommand("4006",0,false, 7),
                new ProtocolCommand("4007",0,false, 7),
                new ProtocolCommand("5001",0,false, 7),
                new ProtocolCommand("5002",0,false, 7),
                new ProtocolCommand("5003",0,false, 7),
                new ProtocolCommand("5004",0,false, 7),
                new ProtocolCommand("5005",0,false, 7),
                new ProtocolCommand("6301",0,false, 7),
                new ProtocolCommand("6302",0,false, 7),
                new ProtocolCommand("6801",1,false, 7),
                new ProtocolCommand("7001",0,false, 7),
                new ProtocolCommand("7005",0,false, 7),
                new ProtocolCommand("7006",0,false, 7),
                new ProtocolCommand("7007",0,false, 7),
                new ProtocolCommand("7008",0,false, 7),
                new ProtocolCommand("7009",0,false, 7),
                new ProtocolCommand("7102",0,false, 7),
                new ProtocolCommand("7103",0,false, 7),
                new ProtocolCommand("7104",5,false, 7),
                new ProtocolCommand("8001",0,false, 7),
                new ProtocolCommand("8002",0,false, 7),
                new ProtocolCommand("8003",0,false, 7),
                new ProtocolCommand("8004",32,false,7),
                new ProtocolCommand("8005",0,false, 7),
                new ProtocolCommand("8006",36,false,7),
                new ProtocolCommand("8007",0,false, 7),
                new ProtocolCommand("9007",32,false, 7),
                new ProtocolCommand("1403",85,false, 7),
                new ProtocolCommand("1404",102,false, 7),
                new ProtocolCommand("1405",29,false, 7),
                new ProtocolCommand("1406",29,false, 7),
                new ProtocolCommand("1407",1,false, 7),
                new ProtocolCommand("1505",20,false, 7),
                new ProtocolCommand("3401",0,false, 7),
                new ProtocolCommand("3501",0,false, 7),
                new ProtocolCommand("3404",14,false, 7),
                new ProtocolCommand("3405",14,false, 7),
                new ProtocolCommand("3407",14,false, 7),
                new ProtocolCommand("7108",1,false,7),
            };

            // The path is resolved against the current directory, not the executable's folder, so
            // a different working directory means the file is not found.
            string commandCfgPath = string.Format("{0}\\{1}", Directory.GetCurrentDirectory(), COMMANDS_FILE_NAME);

            if (File.Exists(commandCfgPath))
            {
                // Each line is parsed on its own, and lines that do not parse are dropped without
                // notice.
                string[] commands = File.ReadAllLines(commandCfgPath);
                List<ProtocolCommand> extCommands = new List<ProtocolCommand>();
                for (int i = 0; i < commands.Length; i++)
                {
                    ProtocolCommand pCom = BuildProtocolCommand(commands[i]);
                    if (pCom != null)
                    {
                        extCommands.Add(pCom);
                    }
                }

                // A file with no valid lines leaves externalList null rather than empty.
                if (extCommands.Count > 0)
                {
                    externalList = extCommands.ToArray();
                }
            }
        }

        /// <summary>
        /// Parses one line of the form: a four-digit code, then an optional response length, an
        /// optional true/false word and an optional timeout, separated by spaces or tabs. Returns
        /// null for empty lines, lines starting with //, lines shorter than four characters, and
        /// lines whose first four characters are not all digits. Example: "1002 36 true 7" gives
        /// Command 1002, ResponseLength 36, ResponseOnTimeout true, Timeout 7.
        /// </summary>
        private static ProtocolCommand BuildProtocolCommand(string txt)
        {
            string txtToProcess = txt;
            if (!string.IsNullOrEmpty(txtToProcess))
            {
                if (!txtToProcess.StartsWith("//"))
                {
                    if (txtToProcess.Length >= 4)
                    {
                        ProtocolCommand pCom = new ProtocolCommand();
                        Regex testReg = new Regex("^[0-9]+$");
                        // The code need not be followed by a separator: "10010 5" reads code 1001,
                        // then length 0, then timeout 5.
                        if (testReg.IsMatch(txtToProcess.Substring(0, 4)))
                        {
                            pCom.Command = txtToProcess.Substring(0, 4);
                            // Only spaces and tabs are trimmed; other whitespace stays part of the
                            // next token.
                            txtToProcess = txtToProcess.Substring(4);
                            txtToProcess = txtToProcess.Trim(new char[] { ' ', '\t' });
                            if (!string.IsNullOrEmpty(txtToProcess))
                            {
                                int sepIndex = txtToProcess.IndexOfAny(new char[] { ' ', '\t' }, 0);
                                // With no separator, the token runs to the end of the line.
                                if (sepIndex < 0) sepIndex = txtToProcess.Length;
                                testReg = new Regex("^[0-9]+$");
                                // A token that is not all digits is left in place for the later
                                // steps, so "1001 true 5" skips the length and sets the flag and
                                // the timeout.
                                if (testReg.IsMatch(txtToProcess.Substring(0, sepIndex)))
                                {
                                    // A digit run beyond Int32's range makes Convert.ToInt32
                                    // throw.
                                    pCom.ResponseLength = Convert.ToInt32(txtToProcess.Substring(0, sepIndex));
                                    txtToProcess = txtToProcess.Substring(sepIndex);
                                    txtToProcess = txtToProcess.Trim(new char[] { ' ', '\t' });
                                }
                            }

                            if (!string.IsNullOrEmpty(txtToProcess))
                            {
                                int sepIndex = txtToProcess.IndexOfAny(new char[] { ' ', '\t' }, 0);
                                if (sepIndex < 0) sepIndex = txtToProcess.Length;
                                // Any letters-only word is consumed here, but only "true" in any
                                // letter case sets the flag; "yes" and "false" both give false.
                                testReg = new Regex("^[a-zA-Z]*$");
                                if (testReg.IsMatch(txtToProcess.Substring(0, sepIndex)))
                                {
                                    pCom.ResponseOnTimeout = string.Equals(txtToProcess.Substring(0, sepIndex), bool.TrueString, StringComparison.OrdinalIgnoreCase);
                                    txtToProcess = txtToProcess.Substring(sepIndex);
                                    txtToProcess = txtToProcess.Trim(new char[] { ' ', '\t' });
                                }
                            }

                            // The rest is tested as a whole, so "1001 5 true 7 x" sets no timeout
                            // because "7 x" is not all digits.
                            if (!string.IsNullOrEmpty(txtToProcess))
                            {
                                testReg = new Regex("^[0-9]+$");
                                if (testReg.IsMatch(txtToProcess))
                                {
                                    pCom.Timeout = Convert.ToInt32(txtToProcess);
                                }
                            }
                            // Fields with no matching token keep the defaults of a new
                            // ProtocolCommand.
                            return pCom;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the code exactly, ignoring letter case, and returns null when neither table has
        /// it, so callers must handle null.
        /// </summary>
        public static ProtocolCommand GetProtocolCommand(string cmdText)
        {
            if (externalList != null && externalList.Length > 0)
            {
                for (int i = 0; i < externalList.Length; i++)
                {
                    ProtocolCommand pcom = externalList[i];
                    // The first match in the file table wins, even if a later file line repeats
                    // the code.
                    if (pcom.Command.ToUpper() == cmdText.ToUpper())
                    {
                        return pcom;
                    }
                }
            }

            // Reached when there is no file table or the code is not in it.
            for (int i = 0; i < internalList.Length; i++)
            {
                ProtocolCommand pcom = internalList[i];
                if (pcom.Command.ToUpper() == cmdText.ToUpper())
                {
                    return pcom;
                }
            }
            return null;
        }
    }
}
