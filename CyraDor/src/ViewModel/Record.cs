/*
 * Values live in CObject's store, so each setter raises PropertyChanged only when the value
 * actually changes. Direction, Type and TransferState read as Send, File and Ready until they are
 * set. The virtual methods are empty hooks through which a subclass transfers, cancels, adds its
 * own history fields and reacts to changes in Contents.
 */
using CyraDor.Model;
using MDPush;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// One entry of the transfer history: who sent what to whom, and how far its transfer got.
    /// A TransferState change is also posted as "TransferStateChanged", with the record as sender.
    /// </summary>
    public abstract class Record : CObject, IDisposable
    {
        protected Record()
        {
            // The date getters unbox without a fallback, so both dates must be set here; an unset
            // one would throw on read.
            SendDate = DateTime.Now;
            ReceiveDate = DateTime.Now;
            Contents = new ObservableCollection<MDContent>();
            // Every add, remove or clear of Contents reaches OnContentsChanged, where FileRecord
            // rebuilds its display names.
            Contents.CollectionChanged += (sender, e) => OnContentsChanged(e);
        }

        public IMDDevice From
        {
            get { return (IMDDevice)GetValue("From"); }
            set { SetValue("From", value); }
        }

        public IMDDevice To
        {
            get { return (IMDDevice)GetValue("To"); }
            set { SetValue("To", value); }
        }

        public DateTime SendDate
        {
            get { return (DateTime)GetValue("SendDate"); }
            set { SetValue("SendDate", value); }
        }

        public DateTime ReceiveDate
        {
            get { return (DateTime)GetValue("ReceiveDate"); }
            set { SetValue("ReceiveDate", value); }
        }

        public Direction Direction
        {
            // GetValue returns null for a missing key, so the fallback keeps the unboxing from
            // throwing.
            get { return (Direction)(GetValue("Direction") ?? Direction.Send); }
            set { SetValue("Direction", value); }
        }

        public RecordType Type
        {
            get { return (RecordType)(GetValue("Type") ?? RecordType.File); }
            protected set { SetValue("Type", value); }
        }

        public TransferState TransferState
        {
            get { return (TransferState)(GetValue("TransferState") ?? TransferState.Ready); }
            set
            {
                // Without this check, an unchanged state would still post a notification, even
                // though SetValue would raise no PropertyChanged.
                if (Equals(GetValue("TransferState"), value))
                {
                    return;
                }
                SetValue("TransferState", value);
                // Posted after the value is stored, so listeners reading TransferState see the new
                // state.
                NotificationCenter.Default.PostNotification("TransferStateChanged", this, EventArgs.Empty);
            }
        }

        public ObservableCollection<MDContent> Contents { get; private set; }

        /// <summary>
        /// Starts the record's transfer (send or receive).
        /// </summary>
        public virtual void TransferAsync()
        {
        }

        public virtual void CancelTransfer()
        {
        }

        /// <summary>
        /// Adds the fields of a subclass to its history entry.
        /// </summary>
        public virtual void SaveExtendContent(JObject recordJObject)
        {
        }

        public virtual void ReadExtendContent(JObject recordJObject)
        {
        }

        protected virtual void OnContentsChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
