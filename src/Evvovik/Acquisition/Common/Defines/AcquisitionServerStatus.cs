/*
 * Builds a tree of named status nodes, each with a state, progress, message, details and order id,
 * plus its own lists of errors, infos and child nodes. Adding an error, info or child first
 * removes same-named entries, searching into children, then appends a copy. An added error, or an
 * added child in failure, forces this node into failure. Whole-list getters return deep copies
 * taken under a per-node lock object, which is recreated after deserialization. By-name lookups
 * return live entries, and progress is averaged from children either one level deep or
 * recursively.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    [DataContract]
    public class AcquisitionServerStatus
    {
        /// <summary>
        /// Children are stored as copies made by AddSubStatus, which keeps direct children unique
        /// by Name; the same name may still appear at different depths.
        /// </summary>
        [DataMember]
        [XmlElement(ElementName="SubStateList")] 
        private List<AcquisitionServerStatus> _subStateList;

        /// <summary>
        /// Errors copied up from a failing child carry that child's name, so one name can occur
        /// several times here; RemoveErrorByName removes all of them together.
        /// </summary>
        [XmlElement(ElementName="ErrorList")]
        [DataMember]
        private List<AcquisitionServerError> _errorList;

        [DataMember]
        [XmlElement(ElementName="InfoList")]
        private List<AcquisitionServerInfo> _infoList;

        [XmlElement(ElementName="Name")]
        [DataMember]
        public string Name {get; set;}

        [XmlElement(ElementName="State")]
        [DataMember]
        public State State { get; set; }

        [DataMember]
        [XmlElement(ElementName="CurrentOrderId")]
        public Guid CurrentOrderId {get; set;}
       
        /**
         * Then this value is -1 the progessvalue of the child elements are used.
         */
        public static double IGNORE_PROGRESS_VALUE = -1;

        [DataMember]
        [XmlElement( ElementName = "Progress" )]
        public double Progress { get; set; }

        [DataMember]
        [XmlElement(ElementName="Message")]
        public string Message {get; set;}

        [XmlElement(ElementName="Details")]
        [DataMember]
        public string Details {get; set;}


        //! \brief On deserializing
        //! \details Initialises the mutex object after deserializing 
        //!          because this parameter is not serialized 
        [OnDeserializing()]
        private void InitThisLock(StreamingContext context)
        {    
            if (_thisLock == null)
            {
                _thisLock = new Object();
            }       
        }

        /// <summary>
        /// Chains to the full constructor, so even a parameterless instance has three empty,
        /// non-null lists and state unknown.
        /// </summary>
        public AcquisitionServerStatus() : this(string.Empty) { }
        
        public AcquisitionServerStatus(string name) : this(name, State.unknown, string.Empty, string.Empty, 0.0) {
        }
        
        [NonSerialized()] 
        private Object _thisLock = new Object();

        public AcquisitionServerStatus(string name, State state, string message, string details, double progress = 0.0)
        {
            // The add, get and Has methods use these lists without null checks, so they must exist
            // from construction on.
            _subStateList = new List<AcquisitionServerStatus>();
            _errorList = new List<AcquisitionServerError>();
            _infoList = new List<AcquisitionServerInfo>();

            Name = name;
            State = state;
            Message = message;
            Details = details;
            Progress = progress;
        }

        /// <summary>
        /// Builds a deep copy: the three lists come from the getters, which copy each entry, and
        /// GetSubStateList copies children recursively. Each list is taken in a separate locked
        /// call on the source. The new node gets its own fresh lock from the field initializer.
        /// </summary>
        public AcquisitionServerStatus(AcquisitionServerStatus status)
        {
            CurrentOrderId = status.CurrentOrderId;
            Details = status.Details;
            Message = status.Message;
            Name = status.Name;
            Progress = status.Progress;
            State = status.State;
            _errorList = status.GetErrorList();
            _infoList = status.GetInfoList();
            _subStateList = status.GetSubStateList();
        }

        /// <summary>
        /// Clears out any existing child, error or info of the same name anywhere in this subtree
        /// before adding. Only the child's own errors, not its descendants', are copied up, each
        /// renamed to the child's name. For example, adding a failed child "Dev" with errors "A"
        /// and "B" leaves two errors named "Dev" here and sets this node to failure. Re-adding
        /// "Dev" later in a good state removes both, but nothing here resets State. The child is
        /// stored as a copy, so later changes to the passed object are not seen.
        /// </summary>
        public void AddSubStatus(AcquisitionServerStatus subState)
        {
            RemoveSubStateByName(subState.Name);
            RemoveErrorByName(subState.Name);
            RemoveInfoByName(subState.Name);

            lock (_thisLock)
            {
                if (subState.State == State.failure)
                {
                    _errorList.AddRange(subState.GetErrorList().ConvertAll<AcquisitionServerError>(x => new AcquisitionServerError(subState.Name, x)));
                    State = State.failure;
                }
                _subStateList.Add(new AcquisitionServerStatus(subState));
            }
        }

        /// <summary>
        /// Searches direct children only and returns the first matching index, or -1 when none
        /// matches, the list is empty, or an exception occurs.
        /// </summary>
        private int GetSubStateIndexByName(string name)
        {
            if (_subStateList == null || _subStateList.Count == 0)
                return -1;
            else
            {
                int index = -1;
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _subStateList.Count; i++)
                        {
                            AcquisitionServerStatus status = _subStateList[i];
                            if (status.Name == name)
                            {
                                index = i;
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    index = -1;
                }
                return index;
            }
        }

        /// <summary>
        /// Searches depth-first: each child is compared, then that child's whole subtree, before
        /// the next child is tried. This node's own name is never compared. The returned node is
        /// the live child, not a copy, so changes made through it alter this tree. Any exception
        /// yields null.
        /// </summary>
        public AcquisitionServerStatus GetSubStateByName(string name)
        {
            if (_subStateList == null || _subStateList.Count == 0)
                return null;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _subStateList.Count; ++i )
                        {
                            AcquisitionServerStatus status = _subStateList[i];
                            if (status.Name == name)
                                return status;
                            else
                            {
                                AcquisitionServerStatus s = status.GetSubStateByName(name);
                                if (s != null && s.Name == name)
                                    return s;
                            }
                        }
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// At each level, a direct child with the name is removed and the walk stops there.
        /// Children before it have already had one match removed from their subtrees. With children
        /// [X (containing "N"), N, Y (containing "N")], removing "N" cleans X, removes N and
        /// returns, so Y keeps its "N". Exceptions are swallowed.
        /// </summary>
        public void RemoveSubStateByName(string name)
        {
            if (_subStateList == null || _subStateList.Count == 0)
                return;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _subStateList.Count; ++i)
                        {
                            AcquisitionServerStatus status = _subStateList[i];
                            if (status.Name == name)
                            {
                                // Returning right after RemoveAt avoids continuing the loop over
                                // indexes that have just shifted.
                                RemoveSubState(i);
                                return;
                            }
                            else
                            {
                                status.RemoveSubStateByName(name);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns deep copies of this node's own errors, with names and timestamps kept.
        /// Children's errors are not included, and changes to the result do not reach this node.
        /// </summary>
        public List<AcquisitionServerError> GetErrorList()
        {
            List<AcquisitionServerError> list;
            lock (_thisLock)
            {
                list = _errorList.ConvertAll<AcquisitionServerError>(x => new AcquisitionServerError(x));
            }
            return list;
        }

        /// <summary>
        /// The caller's list object itself is stored, so later changes to it by the caller alter
        /// this node. A non-empty list sets failure; an empty one leaves State as it was.
        /// </summary>
        public void SetErrorList(List<AcquisitionServerError> errorList)
        {
            if (errorList == null)
                throw new ArgumentNullException("errorList", "SetErrorList");

            lock (_thisLock)
            {
                _errorList = errorList;
                if (errorList.Count > 0)
                    State = State.failure;
            }
        }

        /// <summary>
        /// Replaces by name: same-named errors are removed first, then a copy is appended and the
        /// node is set to failure. A null error throws on error.Name.
        /// </summary>
        public void AddError(AcquisitionServerError error)
        {
            RemoveErrorByName(error.Name);
            lock (_thisLock)
            {
                _errorList.Add(new AcquisitionServerError(error));
                State = State.failure;
            }
        } 

        /// <summary>
        /// The loop does not break, so this returns the last matching index, unlike the sub-state
        /// search, which returns the first.
        /// </summary>
        private int GetErrorIndexByName(string name)
        {
            if (_errorList == null || _errorList.Count == 0)
                return -1;
            else
            {
                int index = -1;
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _errorList.Count; i++)
                        {
                            AcquisitionServerError error = _errorList[i];
                            if (error.Name == name)
                                index = i;
                        }
                    }
                }
                catch
                {
                    index = -1;
                }
                return index;
            }
        }

        /// <summary>
        /// Returns the live entry. Children are searched as well, even when this node has no
        /// errors of its own.
        /// </summary>
        public AcquisitionServerError GetErrorByName(string name)
        {
            if (_errorList == null)
                return null;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _errorList.Count; i++)
                        {
                            AcquisitionServerError error = _errorList[i];
                            if (error.Name == name)
                                return error;
                        }

                        for (int i = 0; i < _subStateList.Count; i++)
                        {
                            AcquisitionServerStatus status = _subStateList[i];
                            AcquisitionServerError e = status.GetErrorByName(name);
                            if (e != null && e.Name == name)
                                return e;
                        }
                    
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Removes every matching error at this node, walking backwards so that removals do not
        /// skip entries. For example, ["Dev","Dev","Io"] minus "Dev" becomes ["Io"]. Children are
        /// visited only when nothing matched here, each applying the same rule. A node whose own
        /// error list is empty returns at once, so its children are not searched.
        /// </summary>
        public void RemoveErrorByName(string name)
        {
            if (_errorList == null || _errorList.Count == 0)
                return;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        bool removed = false;
                        for (int i = _errorList.Count - 1; i >= 0; i--)
                        {
                            AcquisitionServerError error = _errorList[i];
                            if (error.Name == name)
                            {
                                RemoveError(i);
                                removed = true;
                            }
                        }
                        if (removed)
                            return;

                        for (int i = 0; i < _subStateList.Count; i++)
                        {
                            AcquisitionServerStatus status = _subStateList[i];
                            if (status != null)
                            {                        
                                status.RemoveErrorByName(name);
                            }
                        }             
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// True when this node is in failure or holds errors, or when any descendant does, checked
        /// recursively. Any exception yields false.
        /// </summary>
        public bool HasError()
        {
            try
            {
                lock (_thisLock)
                {
                    if (State == State.failure)
                        return true;

                    if (_errorList.Count != 0)
                        return true;

                    for (int i = 0; i < _subStateList.Count; i++)
                    {
                        AcquisitionServerStatus status = _subStateList[i];
                        if (status.HasError())
                            return true;
                    }

                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns copies of this node's own infos only; changes to the result do not reach this
        /// node.
        /// </summary>
        public List<AcquisitionServerInfo> GetInfoList() 
        {
            List<AcquisitionServerInfo> list;
            lock (_thisLock)
            {
                list = _infoList.ConvertAll<AcquisitionServerInfo>(x => new AcquisitionServerInfo(x));
            }

            return list;
        }

        /// <summary>
        /// Stores the caller's list object itself. Unlike SetErrorList, this leaves State
        /// unchanged.
        /// </summary>
        public void SetInfoList(List<AcquisitionServerInfo> infoList)
        {
            if (infoList == null)
                throw new ArgumentNullException("infoList", "SetInfoList");

            _infoList = infoList;
        }

        /// <summary>
        /// Replaces by name: a same-named info is removed first, then a copy is appended. Infos
        /// never change State.
        /// </summary>
        public void AddInfo(AcquisitionServerInfo info)
        {
            RemoveInfoByName(info.Name);
            lock (_thisLock)
            {
                _infoList.Add(new AcquisitionServerInfo(info));
            }
        }

        /// <summary>
        /// Like the error search, this returns the last matching index because the loop does not
        /// break.
        /// </summary>
        private int GetInfoIndexByName(string name)
        {
            if (_infoList == null || _infoList.Count == 0)
                return -1;
            else
            {
                int index = -1;
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _infoList.Count; i++)
                        {
                            AcquisitionServerInfo info = _infoList[i];
                            if (info.Name == name)
                                index = i;
                        }
                    }
                }
                catch
                {
                    index = -1;
                }
                return index;
            }
        }

        /// <summary>
        /// Children are searched as well, even when this node has no infos of its own.
        /// </summary>
        public AcquisitionServerInfo GetInfoByName(string name)
        {
            if (_infoList == null)
                return null;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _infoList.Count; i++)
                        {
                            AcquisitionServerInfo info = _infoList[i];
                            if (info.Name == name)
                                return info;
                        }

                        for (int i = 0; i < _subStateList.Count; i++)
                        {
                            AcquisitionServerStatus status = _subStateList[i];
                            AcquisitionServerInfo info = status.GetInfoByName(name);
                            if (info != null && info.Name == name)
                                return info;
                        }

                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike RemoveErrorByName, only the first matching info at this node is removed before
        /// returning. Children are searched only when none matched here, and an empty own list
        /// returns without searching children.
        /// </summary>
        public void RemoveInfoByName(string name)
        {
            if (_infoList == null || _infoList.Count == 0)
                return;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        for (int i = 0; i < _infoList.Count; ++i)
                        {
                            AcquisitionServerInfo info = _infoList[i];
                            if (info.Name == name)
                            {
                                RemoveInfo(i);
                                return;
                            }
                        }

                        for (int i = 0; i < _subStateList.Count; ++i)
                        {
                            AcquisitionServerStatus status = _subStateList[i];
                            if (status != null)
                            {
                                status.RemoveInfoByName(name);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// GetInfoList re-enters this node's lock, which is allowed because the lock is reentrant.
        /// The result is true if any node in the subtree holds an info.
        /// </summary>
        public bool HasInfo()
        {
            try
            {
                lock (_thisLock)
                {
                    if (GetInfoList().Count != 0)
                        return true;

                    for (int i = 0; i < _subStateList.Count; i++)
                    {
                        AcquisitionServerStatus status = _subStateList[i];
                        if (status.HasInfo())
                            return true;
                    }

                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /**
         * Works like a string serializer
         **/
        public override string ToString()
        {
            try
            {
                string strRet = string.Format("Name:     {0}\r\nState:    {1}\r\nProgress: {2}\r\nMessage:  {3}\r\nDetails:  {4}\r\nError:\r\n",
                    Name, State, Convert.ToInt32(Progress), Message, Details);
                lock (_thisLock)
                {
                    AppendErrorInfoStatusNoLocking(ref strRet, _errorList.AsReadOnly(), _infoList.AsReadOnly(), _subStateList.AsReadOnly());
                }
                return strRet;
            }
            catch (Exception e)
            {
                return string.Format("Error in ToString: \"{0}\"", e);
            }
        }


        /// <summary>
        /// Same header and lists as ToString but without children. Only the list appending is
        /// inside the try.
        /// </summary>
        public string GetMainStateString()
        {
            string strRet = string.Format("Name:     {0}\r\nState:    {1}\r\nProgress: {2}\r\nMessage:  {3}\r\nDetails:  {4}\r\nError:\r\n",
                Name, State, Convert.ToInt32(Progress), Message, Details);
            try
            {
                lock (_thisLock)
                {
                    AppendErrorInfoNoLocking(ref strRet, _errorList.AsReadOnly(), _infoList.AsReadOnly());
                }
            }
            catch (Exception e)
            {
                strRet = string.Format("Error in GetMainStateString: \"{0}\"", e);
            }
            return strRet;
        }

        /// <summary>
        /// string.Concat calls ToString on each entry and adds no separator; the blank lines that
        /// end each entry's text keep entries apart. Covariance lets a read-only error collection
        /// pass as IEnumerable&lt;Object&gt;.
        /// </summary>
        private static void AppendErrorInfoNoLocking(ref string strRet, IEnumerable<Object> firstList, IEnumerable<AcquisitionServerInfo> infoList)
        {
            strRet += string.Concat(firstList);
            strRet += "Info:\r\n\r\n";
            strRet += string.Concat(infoList);
        }

        /// <summary>
        /// Each child's ToString takes that child's own lock while this node's lock is still held.
        /// </summary>
        private static void AppendErrorInfoStatusNoLocking(ref string strRet, IEnumerable<Object> firstList, IEnumerable<AcquisitionServerInfo> infoList, IEnumerable<AcquisitionServerStatus> subStateList)
        {
            AppendErrorInfoNoLocking(ref strRet, firstList, infoList);
            strRet += "SubState:\r\n\r\n";
            strRet += string.Concat(subStateList);           
        }

        /// <summary>
        /// Averages the Progress of direct children only, working on a copy and skipping negative
        /// values. For example, children at 40, 80 and -1 give (40 + 80) / 2 = 60. A node without
        /// children reports its own Progress, rounded.
        /// </summary>
        public int GetProgress()
        {
            try
            {
                var subStates = GetSubStateList().AsReadOnly();
                if (subStates == null)
                    return Convert.ToInt32(Progress);

                if (subStates.Count == 0)
                    return Convert.ToInt32(Progress);

                double sumProgress = 0;
                int ignoreProgressCount = 0;

                foreach(var x in subStates)
                {
                    if (x.Progress < 0.0)
                        ++ignoreProgressCount;
                    else
                        sumProgress += x.Progress;
                }

                if (subStates.Count == ignoreProgressCount)
                    return -1;

                sumProgress /= (subStates.Count - ignoreProgressCount);
                return Convert.ToInt32(sumProgress);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Recurses: a leaf returns its own rounded Progress, and an inner node averages its
        /// children's results, ignoring its own Progress. Negative values are not skipped here, so
        /// children at 100 and -1 give 99 / 2 = 49.5, which rounds to 50. Rounding happens at every
        /// level.
        /// </summary>
        public int GetCompleteProgress()
        {
            try
            {
                var subStates = GetSubStateList().AsReadOnly();
                if (subStates == null)
                    return Convert.ToInt32(Progress);

                if (subStates.Count == 0)
                    return Convert.ToInt32(Progress);

                double sumProgress = 0;
                foreach (var x in subStates)
                {
                    sumProgress += x.GetCompleteProgress();
                }
                sumProgress /= subStates.Count;
                return Convert.ToInt32(sumProgress);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Copies each child through the copy constructor, so the whole subtree below is duplicated
        /// and callers never touch live children.
        /// </summary>
        private List<AcquisitionServerStatus> GetSubStateList()
        {
            List<AcquisitionServerStatus> list;
            lock (_thisLock)
            {
                list = _subStateList.ConvertAll<AcquisitionServerStatus>(x => new AcquisitionServerStatus(x));
            }

            return list;
        }

        /// <summary>
        /// No bounds check is made: an out-of-range index throws inside the try, the exception is
        /// swallowed, and the list stays unchanged.
        /// </summary>
        private void RemoveError(int index)
        {
            if (_errorList == null || _errorList.Count == 0)
                return;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        _errorList.RemoveAt(index);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same pattern as RemoveError: a bad index is swallowed and the list is left as it was.
        /// </summary>
        private void RemoveInfo(int index)
        {
            if (_infoList == null || _infoList.Count == 0)
                return;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        _infoList.RemoveAt(index);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same pattern as RemoveError. The caller RemoveSubStateByName already holds this lock, so
        /// taking it again here re-enters it.
        /// </summary>
        private void RemoveSubState(int index)
        {
            if (_subStateList == null || _subStateList.Count == 0)
                return;
            else
            {
                try
                {
                    lock (_thisLock)
                    {
                        _subStateList.RemoveAt(index);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
