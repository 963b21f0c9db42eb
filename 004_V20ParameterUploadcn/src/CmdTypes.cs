using System;

namespace V20_Parameter_Upload_cn
{
    /// <summary>
    /// The states in which a parameter may be changed, from the list's change-state column
    /// ("C,U,T"): C commissioning, U run, T ready to run.
    /// </summary>
    [Flags]
    public enum flag_chg_state
    {
        None = 0,
        C = 1,
        U = 2,
        T = 4
    }

    /// <summary>The type of CmdObject.con_type.</summary>
    public enum converter_type
    {
    }
}
