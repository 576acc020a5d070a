//===================================================================================
// PowerShellMgr.cs
//
// This Code file, is a component of the cfgchk_based file. It provides a
//    manager for running various PowerShell cmdlets under the covers.
//===================================================================================

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace RENRILIO
{
    //===================================================================================
    // PowerShellMgr Manager Class
    //===================================================================================
    
    sealed class PowerShellMgr
    {
        /// <summary>
        /// This snap-in must be loaded into the shared runspace before any SharePoint cmdlet can
        /// resolve.
        /// </summary>
        private const string PS_SharePointIn = "Add-PsSnapin Microsoft.SharePoint.PowerShell";
        private static PowerShell m_ps;
        private static Runspace m_Rs;

        //===================================================================================
        // Function: PowerShellMgr
        //
        // Static Constructor - for this class
        // 
        // Initializes a runspace, and opens it.  Then, imports the SharePoint PowerShell snapin
        //
        // INPUT: None.
        // RETURN: None.
        // OUTPUT: None.
        //===================================================================================
        static PowerShellMgr()
        {
            // A single runspace and PowerShell instance are shared by all calls. They are created
            // the first time the class is used.
            m_Rs = RunspaceFactory.CreateRunspace();
            m_Rs.Open();
            m_ps = PowerShell.Create();
            m_ps.Runspace = m_Rs;
            m_ps = m_ps.AddScript(PS_SharePointIn);
            // A failure here escapes the static constructor as a TypeInitializationException, and
            // every later use of the class fails.
            m_ps.Invoke();
        }

        //===================================================================================
        // Function: Destructor
        //
        // closes down our handles to powershell
        // 
        // INPUT: None.
        // RETURN: None.
        // OUTPUT: None.
        //===================================================================================
        ~PowerShellMgr()
        {
            // The static fields are cleaned up when any instance is finalized. The members shown
            // here are all static.
            m_Rs.Close();
            m_Rs.Dispose();
            m_Rs = null;
            m_ps.Dispose();
            m_ps = null;
        }

        ///====================================================================================
        /// Function: RunPowershellCommand<T>
        /// 
        /// For a specified commandlet, calls the command with the provided arguments, and
        ///   returns the results in a collection. 
        /// 
        /// INPUT:  string strCommand - the powershell commandlet, including the namespace
        ///         List<KeyValuePair<string,object>> parameters - the collection of 
        ///                    parameters, a default parameter, if no value is specified, 
        ///                    is to use the parameter name ala 'which'.
        /// RETURN: Collection<T> - an objectmodel collection, containing the results of our
        ///             query
        /// OUTPUT: None.
        ///====================================================================================
        public static Collection<T> RunPowershellCommand<T>(string strCommand, List<KeyValuePair<string, object>> parameters)
        {
            Collection<T> results = null;
            PSCommand command = new PSCommand();
            command.AddCommand(strCommand);

            if (parameters != null)
            {
                // Allow for a command with no parameters
                foreach (KeyValuePair<string, object> proc in parameters)
                {
                    if (proc.Value == null)
                        command.AddParameter(proc.Key);
                    else
                        command.AddParameter(proc.Key, proc.Value);
                }
            }
            // Replacing Commands on the shared instance means concurrent callers would overwrite
            // each other's command.
            m_ps.Commands = command;
            try
            {
                // On failure the error is logged and null is returned. Callers treat null as no
                // results.
                results = m_ps.Invoke<T>();
            }
            catch(Exception e)
            {
                Console.WriteLine("PowerShell Invoke Failed");
                Console.WriteLine(e.Message);
            }
            return results;
        }

        ///=========================================================================================
        /// Function: GetFieldValues
        /// 
        /// Retrieves a specified set of field values from the collection of PSObjects passed in
        /// INPUT: Collection<PSObject> results - the results from a previose call to RunPowershellCommand
        ///        string[] arrFieldNames - the set field names, within the references class or
        ///                   class instance, to retrieve the value of.
        /// RETURN: string[] - the field values corresponding to the field names passed into
        ///         the member
        /// OUTPUT: None.
        ///=========================================================================================
        public static string[] GetFieldValues(Collection<PSObject> results, string[] arrFieldNames)
        {
            string[] arrResultValues = null;

            if (results != null && results.Count > 0 && arrFieldNames != null && arrFieldNames.Length > 0) 
            {
                // The layout is field-major: all values of the first field, then all values of the
                // second, and so on. For example, 2 fields and 3 results give indices 0–2 for
                // field 0 and 3–5 for field 1.
                arrResultValues = new string[arrFieldNames.Length* results.Count];
                for(int iFieldNum = 0; iFieldNum < arrFieldNames.Length;iFieldNum++)
                {
                    for (int iResultNum = 0; iResultNum < results.Count; iResultNum++ )
                    {
                        PSObject obj = results[iResultNum];
                        // A result that lacks the named member gives null, as a null value does.
                        PSMemberInfo member = obj.Members[arrFieldNames[iFieldNum]];
                        object objValue = member != null ? member.Value : null;
                        arrResultValues[(iFieldNum * results.Count) + iResultNum] = objValue != null ? objValue.ToString() : null;
                    }
                }
            }
            return arrResultValues;
        }
    }
}
