/*
 * A header-only reply that ParseResponse reads first, and returns for rejected or untyped replies.
 */
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    public class GenericCommandResponse : ResponseXCDBase
    {
        #region Constructors
        public GenericCommandResponse() : base()
        {
        } 
        #endregion
    }
}
