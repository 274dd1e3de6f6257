/*
 * Exposes nine sync-related events, a status property, and methods that build contact lists from
 * the shared collections Contact_All and Contact_Latest. Each event's add and remove accessors
 * update a private delegate field with a lock-free compare-and-swap loop, so subscribers can
 * attach or detach from any thread without a lock. GetFriendList and GetGroupChatList lock
 * Contact_All while scanning it, and GetLatestContacts locks Contact_Latest while sorting it.
 * InitLatest swaps in a new Contact_Latest list object instead of editing the old one, so a
 * GetLatestContacts call that already holds the old list's lock keeps reading the old list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatContext
    {
        /// <summary>
        /// Backing delegates for the events below. Each is null while its event has no subscribers,
        /// and the accessors change it only through the compare-and-swap loops.
        /// </summary>
        private WXSyncEventHandler msgSyncHandler;
        private WXChatListSyncEventHandler chatListSyncHandler;
        private WXSyncStopEventHandler syncStopHandler;
        /// <summary>
        /// These three fields share one delegate type but are kept apart, so each of the three
        /// events keeps its own subscriber list.
        /// </summary>
        private WXSyncUpdateEventHandler delContactSyncHandler;
        private WXSyncUpdateEventHandler addContactSyncHandler;
        private WXSyncUpdateEventHandler newContactSyncHandler;
        private WXSyncLocalDataEventHandler localDataSyncHandler;
        private WXContactUpdateHandler contactUpdateHandler;
        private WXTopChatEventHandler topChatHandler;

        /// <summary>
        /// Raised through msgSyncHandler. Add and remove retry until the field is replaced without
        /// interference from another thread.
        /// </summary>
        public event WXSyncEventHandler WXMsgSync
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Take a snapshot of the field. Each pass builds a new delegate from the snapshot
                // and stores it only if the field still holds that snapshot. Otherwise
                // CompareExchange returns the newer value, and the loop retries with it. Example:
                // two threads add A and B at once to a null field. One stores A, and the other
                // gets current = A, which differs from previous = null, so it retries and stores
                // A+B.
                WXSyncEventHandler current = this.msgSyncHandler;
                WXSyncEventHandler previous;
                do
                {
                    previous = current;
                    // Delegates are immutable, so Combine returns a new delegate and leaves the
                    // snapshot untouched. Combining with a null snapshot simply yields value.
                    WXSyncEventHandler combined = (WXSyncEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.msgSyncHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Same retry loop as add, but the new value drops the subscriber instead of
                // appending it.
                WXSyncEventHandler current = this.msgSyncHandler;
                WXSyncEventHandler previous;
                do
                {
                    previous = current;
                    // Remove takes out the last occurrence of value's invocation list. It returns
                    // the snapshot unchanged if value is not subscribed, and null when the last
                    // subscriber is removed.
                    WXSyncEventHandler removed = (WXSyncEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.msgSyncHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on chatListSyncHandler.
        /// </summary>
        public event WXChatListSyncEventHandler WXChatListSync
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXChatListSyncEventHandler current = this.chatListSyncHandler;
                WXChatListSyncEventHandler previous;
                do
                {
                    previous = current;
                    WXChatListSyncEventHandler combined = (WXChatListSyncEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.chatListSyncHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXChatListSyncEventHandler current = this.chatListSyncHandler;
                WXChatListSyncEventHandler previous;
                do
                {
                    previous = current;
                    WXChatListSyncEventHandler removed = (WXChatListSyncEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.chatListSyncHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on syncStopHandler.
        /// </summary>
        public event WXSyncStopEventHandler WXSyncStop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXSyncStopEventHandler current = this.syncStopHandler;
                WXSyncStopEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncStopEventHandler combined = (WXSyncStopEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.syncStopHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXSyncStopEventHandler current = this.syncStopHandler;
                WXSyncStopEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncStopEventHandler removed = (WXSyncStopEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.syncStopHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on delContactSyncHandler.
        /// </summary>
        public event WXSyncUpdateEventHandler WXDelContactSync
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXSyncUpdateEventHandler current = this.delContactSyncHandler;
                WXSyncUpdateEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncUpdateEventHandler combined = (WXSyncUpdateEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.delContactSyncHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXSyncUpdateEventHandler current = this.delContactSyncHandler;
                WXSyncUpdateEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncUpdateEventHandler removed = (WXSyncUpdateEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.delContactSyncHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on addContactSyncHandler.
        /// </summary>
        public event WXSyncUpdateEventHandler WXAddContactSync
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXSyncUpdateEventHandler current = this.addContactSyncHandler;
                WXSyncUpdateEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncUpdateEventHandler combined = (WXSyncUpdateEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.addContactSyncHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXSyncUpdateEventHandler current = this.addContactSyncHandler;
                WXSyncUpdateEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncUpdateEventHandler removed = (WXSyncUpdateEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.addContactSyncHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on newContactSyncHandler.
        /// </summary>
        public event WXSyncUpdateEventHandler WXNewContactSync
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXSyncUpdateEventHandler current = this.newContactSyncHandler;
                WXSyncUpdateEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncUpdateEventHandler combined = (WXSyncUpdateEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.newContactSyncHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXSyncUpdateEventHandler current = this.newContactSyncHandler;
                WXSyncUpdateEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncUpdateEventHandler removed = (WXSyncUpdateEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.newContactSyncHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on localDataSyncHandler.
        /// </summary>
        public event WXSyncLocalDataEventHandler WXLocalDataSync
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXSyncLocalDataEventHandler current = this.localDataSyncHandler;
                WXSyncLocalDataEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncLocalDataEventHandler combined = (WXSyncLocalDataEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.localDataSyncHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXSyncLocalDataEventHandler current = this.localDataSyncHandler;
                WXSyncLocalDataEventHandler previous;
                do
                {
                    previous = current;
                    WXSyncLocalDataEventHandler removed = (WXSyncLocalDataEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.localDataSyncHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on contactUpdateHandler.
        /// </summary>
        public event WXContactUpdateHandler WXContactUpdate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXContactUpdateHandler current = this.contactUpdateHandler;
                WXContactUpdateHandler previous;
                do
                {
                    previous = current;
                    WXContactUpdateHandler combined = (WXContactUpdateHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.contactUpdateHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXContactUpdateHandler current = this.contactUpdateHandler;
                WXContactUpdateHandler previous;
                do
                {
                    previous = current;
                    WXContactUpdateHandler removed = (WXContactUpdateHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.contactUpdateHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern, on topChatHandler.
        /// </summary>
        public event WXTopChatEventHandler WXTopChat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                WXTopChatEventHandler current = this.topChatHandler;
                WXTopChatEventHandler previous;
                do
                {
                    previous = current;
                    WXTopChatEventHandler combined = (WXTopChatEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.topChatHandler, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                WXTopChatEventHandler current = this.topChatHandler;
                WXTopChatEventHandler previous;
                do
                {
                    previous = current;
                    WXTopChatEventHandler removed = (WXTopChatEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.topChatHandler, removed, previous);
                }
                while ((object)current != (object)previous);
            }
        }

        /// <summary>
        /// Plain read and write of chatStatus, with no lock or interlocked access, unlike the event
        /// fields above.
        /// </summary>
        public ChatStatus Status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.chatStatus;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.chatStatus = value;
            }
        }

        /// <summary>
        /// Builds a new list of individual contacts from Contact_All. It skips entries that are not
        /// WXUser, the user's own account, group rooms and brand accounts. Any exception is logged,
        /// and the entries gathered before it are still returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<object> GetFriendList()
        {
            List<object> returnList = new List<object>();
            try
            {
                // Locks the Contact_All instance itself. Writers must lock the same object for
                // this scan to see a consistent collection.
                lock (this.Contact_All)
                {
                    foreach (object item in this.Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                        {
                            continue;
                        }
                        // string.Compare returns 0 only for equal names. If this.me is null, the
                        // exception ends the scan in the catch below.
                        if (string.Compare(user.UserName, this.me.UserName) == 0)
                        {
                            continue;
                        }
                        if (user.isRoomContact())
                        {
                            continue;
                        }
                        if (user.isBrandContact)
                        {
                            continue;
                        }

                        // Adds the same object reference held in Contact_All, so changes to a
                        // returned user are visible through both lists.
                        returnList.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the error and falls through, so callers get a possibly partial list rather
                // than an exception.
                LogHelper.Log(AppResource.Handle(0x16A8A) + ex.ToString());
            }
            return returnList;
        }

        /// <summary>
        /// Builds a new list of group rooms from Contact_All. Unlike GetFriendList it applies no
        /// brand check, so a room is kept whatever its brand flag. On an exception it logs and
        /// returns the rooms found so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<object> GetGroupChatList()
        {
            List<object> returnList = new List<object>();
            try
            {
                lock (this.Contact_All)
                {
                    foreach (object item in this.Contact_All)
                    {
                        WXUser user = item as WXUser;
                        if (user == null)
                        {//不是WXUser
                            continue;
                        }
                        if (string.Compare(user.UserName, this.me.UserName) == 0)
                        {//是自己
                            continue;
                        }
                        if (user.isRoomContact())
                        {//群对话
                            returnList.Add(item);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in GetFriendList, the error is only logged, and the partial list is returned.
                LogHelper.Log(AppResource.Handle(0x16AE2) + ex.ToString());

            }
            return returnList;


        }

        /// <summary>
        /// Rebuilds Contact_Latest from list. Group rooms are dropped when WeChatShieldGroupMsg is
        /// 1, and brand accounts are dropped when WeChatShieldBrandMsg is 1. Any other setting
        /// value keeps them. A user that is both a room and a brand is dropped if either setting is
        /// 1. A null or empty list leaves an empty Contact_Latest. Example: with the group setting
        /// at 1 and the brand setting at 0, the list [room R, brand B, friend F] gives [B, F].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitLatest(List<WXUser> list)
        {
            // Assigns a fresh list before filling it, without taking a lock. Readers that lock
            // Contact_Latest after this point lock the new object, while earlier readers keep the
            // old one.
            this.Contact_Latest = new List<object>();
            if (list != null && list.Count > 0)
            {
                foreach (WXUser user in list)
                {
                    // Entries must be non-null. Nothing here catches, so a null entry would throw
                    // out of InitLatest with Contact_Latest only partly filled.
                    if (user.isRoomContact())
                    {
                        if (Config.UserSetting.WeChatShieldGroupMsg ==1)
                        {
                            continue;
                        }
                    }
                    if (user.isBrandContact)
                    {
                        if (Config.UserSetting.WeChatShieldBrandMsg == 1)
                        {
                            continue;
                        }
                    }
                    this.Contact_Latest.Add(user);
                }
            }
        }


        /// <summary>
        /// Returns recent chats newest first by LastMsgTime, with pinned chats moved to the front.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<object> GetLatestContacts()
        {
            List<object> returnList = new List<object>();
            // Locks whichever list object Contact_Latest refers to at this moment.
            lock (this.Contact_Latest)
            {
                // Sorts by LastMsgTime, largest first. The sort is stable, so entries with equal
                // LastMsgTime keep their order in Contact_Latest.
                var rltUser = from user in this.Contact_Latest
                              let a = user as WXUser
                              orderby a.LastMsgTime descending
                              select a;

                // Counts the pinned chats placed so far, which is also the index where the next
                // pinned chat is inserted.
                int topCount = 0;
                foreach (WXUser item in rltUser)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    // Each pinned chat is inserted just after the pinned chats already placed, so
                    // the pinned block keeps newest-first order. With pinned A at time 30 and B at
                    // time 20, plus unpinned C at 25, the result is A, B, C.
                    if (item.isTop())
                    {
                        returnList.Insert(topCount++, item);
                    }
                    else
                    {
                        // Unpinned chats are appended after the pinned block in their sorted
                        // order.
                        returnList.Add(item);
                    }
                }
            }

            // The returned list is a new object, so callers can reorder it without touching
            // Contact_Latest, though its WXUser objects are shared.
            return returnList;
        }



    }
}
