namespace AdministratorConsole.Core.DataAccess.RevitCacheServices
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics.CodeAnalysis;





    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    [CollectionDataContract(Name = "ArrayOfString", Namespace = "http://tempuri.org/Cache", ItemName = "string")]
    public class ArrayOfString : List<string>
    {


    }
}
