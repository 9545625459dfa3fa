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
        XA_OK = 0,
        XA_RDONLY = 3,
        XA_RETRY = 4,
        XA_HEURMIX = 5,
        XA_HEURRB = 6,
        XA_HEURCOM = 7,
        XA_HEURHAZ = 8,
        XA_NOMIGRATE = 9,
        XA_RETRY_COMMFAIL = 10,
        XA_TWOPHASE = 13,
        XA_LCSNOTSUPP = 99,
        /// <summary>
        /// The 100-108 band reports a rolled-back branch or a related condition.
        /// </summary>
        XA_RBROLLBACK = 100,
        XA_RBCOMMFAIL = 101,
        XA_RBDEADLOCK = 102,
        XA_RBINTEGRITY = 103,
        XA_RBTIMEOUT = 106,
        XA_NODISSOCIATE = 108,
        /// <summary>
        /// Negative XAER codes report errors, so a value below zero means the verb failed.
        /// </summary>
        XAER_RMERR = -3,
        XAER_NOTA = -4,
        XAER_INVAL = -5,
        XAER_PROTO = -6,
        XAER_RMFAIL = -7,
        XAER_DUPID = -8,
        XAER_OUTSIDE = -9,
    }
}
