namespace JalroNia.DB2.DRDA
{
    /// <summary>
    /// XA_ReturnValue can be returned by the resource manager
    /// after the transaction manager asks it to do an XA verb
    /// </summary>
    enum XA_ReturnValue: int
    {
        /// <summary>
        /// Codes zero and above report an outcome rather than a failure.
        /// </summary>
        XA_OK = (int)0,
        XA_RDONLY = (int)3,
        XA_RETRY = (int)4,
        XA_HEURMIX = (int)5,
        XA_HEURRB = (int)6,
        XA_HEURCOM = (int)7,
        XA_HEURHAZ = (int)8,
        XA_NOMIGRATE = (int)9,
        XA_RETRY_COMMFAIL = (int)10,
        XA_TWOPHASE = (int)13,
        XA_LCSNOTSUPP = (int)99,
        /// <summary>
        /// The 100-108 band reports a rolled-back branch or a related condition.
        /// </summary>
        XA_RBROLLBACK = (int)100,
        XA_RBCOMMFAIL = (int)101,
        XA_RBDEADLOCK = (int)102,
        XA_RBINTEGRITY = (int)103,
        XA_RBTIMEOUT = (int)106,
        XA_NODISSOCIATE = (int)108,
        /// <summary>
        /// Negative XAER codes report errors, so a value below zero means the verb failed.
        /// </summary>
        XAER_RMERR = (int)-3,
        XAER_NOTA = (int)-4,
        XAER_INVAL = (int)-5,
        XAER_PROTO = (int)-6,
        XAER_RMFAIL = (int)-7,
        XAER_DUPID = (int)-8,
        XAER_OUTSIDE = (int)-9,
    }
}
