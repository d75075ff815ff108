/*
 * Exercises the editing-status event taken from the event aggregator. The tests cover delivery to
 * a subscriber until it unsubscribes, filtering of payloads by a predicate, and the end of
 * delivery once a weakly held subscriber is collected. They also cover handling on a thread other
 * than the publisher's, and a dispatcher subscription built without a dispatcher. Each test
 * subscribes, publishes one or more EditingStatusEventArgs and inspects what the handler recorded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using VirtualCamera;
using VirtualCamera.UICore;
using Xunit;

namespace VCam.Tests
{
    public class EventAggregatorTests
    {
        private class Subscriber
        {
            public readonly List<EditingStatusEventArgs> Received = new List<EditingStatusEventArgs>();

            public void Handle(EditingStatusEventArgs args)
            {
                Received.Add(args);
            }
        }

        [Fact]
        public void PublishedStatusReachesSubscriberUntilUnsubscribed()
        {
            IEventAggregator aggregator = new EventAggregator();
            Subscriber subscriber = new Subscriber();
            // The event is fetched here and fetched again for publishing, so the test relies on
            // both calls reaching the same subscriber list.
            EditingStatusEvent statusEvent = aggregator.GetEvent<EditingStatusEvent>();
            // Passing true here, unlike the weak test below where false lets the subscriber be
            // collected, keeps the subscriber alive for the whole test.
            statusEvent.Subscribe(subscriber.Handle, ThreadOption.PublisherThread, true);

            aggregator.GetEvent<EditingStatusEvent>().Publish(new EditingStatusEventArgs(EditingStatus.ImageCreated, "snap.jpg"));

            Assert.Single(subscriber.Received);
            Assert.Equal(EditingStatus.ImageCreated, subscriber.Received[0].Status);
            Assert.Equal("snap.jpg", subscriber.Received[0].Parameter);

            statusEvent.Unsubscribe(subscriber.Handle);
            // After Unsubscribe, this Stop publish must add nothing, so the list still holds only
            // the first payload.
            statusEvent.Publish(new EditingStatusEventArgs(EditingStatus.Stop));

            Assert.Single(subscriber.Received);
            Assert.False(statusEvent.Contains(subscriber.Handle));
        }

        [Fact]
        public void FilterKeepsPayloadsOut()
        {
            EditingStatusEvent statusEvent = new EventAggregator().GetEvent<EditingStatusEvent>();
            Subscriber subscriber = new Subscriber();
            // The predicate passes only Play, so of the Pause and Play publishes below just the
            // second reaches the handler.
            statusEvent.Subscribe(subscriber.Handle, ThreadOption.PublisherThread, true, args => args.Status == EditingStatus.Play);

            statusEvent.Publish(new EditingStatusEventArgs(EditingStatus.Pause));
            statusEvent.Publish(new EditingStatusEventArgs(EditingStatus.Play));

            Assert.Single(subscriber.Received);
            Assert.Equal(EditingStatus.Play, subscriber.Received[0].Status);
        }

        private class ForwardingSubscriber
        {
            private readonly List<EditingStatusEventArgs> _sink;

            public ForwardingSubscriber(List<EditingStatusEventArgs> sink)
            {
                _sink = sink;
            }

            public void Handle(EditingStatusEventArgs args)
            {
                _sink.Add(args);
            }
        }

        /// <summary>
        /// NoInlining keeps the subscriber local inside this method's own frame, so after it
        /// returns no live reference remains in the calling test and the collector can reclaim it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference SubscribeWeakly(EditingStatusEvent statusEvent, List<EditingStatusEventArgs> sink)
        {
            ForwardingSubscriber subscriber = new ForwardingSubscriber(sink);
            // Passing false asks the event not to keep the subscriber alive; the Play publish
            // shows delivery works while it still exists.
            statusEvent.Subscribe(subscriber.Handle, ThreadOption.PublisherThread, false);
            statusEvent.Publish(new EditingStatusEventArgs(EditingStatus.Play));
            return new WeakReference(subscriber);
        }

        [Fact]
        public void WeaklyHeldSubscriberStopsReceivingOnceCollected()
        {
            EditingStatusEvent statusEvent = new EventAggregator().GetEvent<EditingStatusEvent>();
            List<EditingStatusEventArgs> sink = new List<EditingStatusEventArgs>();
            WeakReference subscriber = SubscribeWeakly(statusEvent, sink);
            Assert.Single(sink);

            // Collect, wait for finalizers, then collect again, so the subscriber is reclaimed
            // before IsAlive is checked.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            Assert.False(subscriber.IsAlive);
            // With the subscriber gone, Stop must not reach the sink, which should still hold only
            // the Play payload.
            statusEvent.Publish(new EditingStatusEventArgs(EditingStatus.Stop));
            Assert.Single(sink);
        }

        [Fact]
        public void BackgroundSubscriberIsCalledOffThePublisherThread()
        {
            EditingStatusEvent statusEvent = new EventAggregator().GetEvent<EditingStatusEvent>();
            int publisherThread = Thread.CurrentThread.ManagedThreadId;
            // Starts equal to the publisher's id, so a handler that never recorded its thread
            // cannot pass the NotEqual check.
            int handlerThread = publisherThread;
            EditingStatus received = EditingStatus.Unknown;
            using (ManualResetEventSlim handled = new ManualResetEventSlim())
            {
                statusEvent.Subscribe(args =>
                {
                    handlerThread = Thread.CurrentThread.ManagedThreadId;
                    received = args.Status;
                    handled.Set();
                }, ThreadOption.BackgroundThread, true);

                statusEvent.Publish(new EditingStatusEventArgs(EditingStatus.EndOfStream));

                // Waits up to five seconds for the background handler; a false result means it
                // never signalled.
                Assert.True(handled.Wait(5000));
            }
            Assert.Equal(EditingStatus.EndOfStream, received);
            Assert.NotEqual(publisherThread, handlerThread);
        }

        [Fact]
        public void DispatcherSubscriptionWithoutDispatcherCallsHandler()
        {
            Subscriber subscriber = new Subscriber();
            Predicate<EditingStatusEventArgs> filter = args => true;
            // Built directly with strong delegate references and a null dispatcher; the assertions
            // follow the call immediately, so the handler is expected to run synchronously on this
            // thread.
            DispatcherEventSubscription<EditingStatusEventArgs> subscription = new DispatcherEventSubscription<EditingStatusEventArgs>(
                new DelegateReference((Action<EditingStatusEventArgs>)subscriber.Handle, true), new DelegateReference(filter, true), null);

            subscription.GetExecutionStrategy()(new EditingStatusEventArgs(EditingStatus.Play));

            Assert.Single(subscriber.Received);
            Assert.Equal(EditingStatus.Play, subscriber.Received[0].Status);
        }
    }
}
