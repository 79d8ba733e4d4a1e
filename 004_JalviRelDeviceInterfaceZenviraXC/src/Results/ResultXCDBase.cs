/*
 * Base for XCD results that cannot come from a result reader: Read and GetSize both throw
 * NotSupportedException.
 */
using System;
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Results
{
    public class ResultXCDBase : ResultBase
    {
        public ResultXCDBase()
        {
        }

        public override void Read(IResultReader reader)
        {
            throw new NotSupportedException();
        }

        public override int GetSize()
        {
            throw new NotSupportedException();
        }
    }
}
