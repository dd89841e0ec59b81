using System.Collections.Generic;
using System.Dynamic;
using System.ServiceModel;
using VelnoLin.Tools.Communication;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    /// <summary>
    /// Snapshot of one dynamic call: member name, expected return type and named arguments.
    /// </summary>
    internal class MemberCallInfo
    {
        private readonly string _name;
        private readonly System.Type _returnType;
        private readonly IEnumerable<ArgumentInfo> _arguments;

        public static MemberCallInfo FromInvokeMemberBinder(InvokeMemberBinder source, object[] args)
        {
            var argumentInfos = new List<ArgumentInfo>();
            // Assumes ArgumentNames has an entry for every argument and args is at least
            // ArgumentCount long; otherwise indexing throws.
            for (int i = 0; i < source.CallInfo.ArgumentCount; i++)
            {
                argumentInfos.Add(new ArgumentInfo(source.CallInfo.ArgumentNames[i], args[i]));
            }

            return new MemberCallInfo(source.Name, source.ReturnType, argumentInfos);
        }

        public MemberCallInfo(string name, System.Type returnType, IEnumerable<ArgumentInfo> arguments)
        {
            _name = name;
            _returnType = returnType;
            _arguments = arguments;
        }

        public string Name => _name;

        public System.Type ReturnType => _returnType;
        
        public IEnumerable<ArgumentInfo> Arguments => _arguments;
    }
}
