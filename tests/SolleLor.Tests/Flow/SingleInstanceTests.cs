/*
 * Checks that SingleInstanceManager hands out one guard per name and GUID. A guard taken on a
 * thread that has since exited does not block the next caller, while a guard that is still held
 * makes another thread get null.
 */
using System;
using System.Threading;
using SolleLor.Application.WPF;
using Xunit;

namespace SolleLor.Tests.Flow
{
    public class SingleInstanceTests
    {
        /// <summary>
        /// Takes the guard on a fresh thread and returns it only after that thread has ended.
        /// </summary>
        private static SingleInstanceManager OnOtherThread(Guid guid)
        {
            SingleInstanceManager guard = null;
            var thread = new Thread(() => guard = SingleInstanceManager.GetInstance("SolleLorTest", guid));
            thread.Start();
            thread.Join();
            return guard;
        }

        [Fact]
        public void A_second_instance_is_refused_and_one_that_ended_without_releasing_leaves_the_guard_free()
        {
            var guid = Guid.NewGuid();
            // The first instance ends (its thread exits) still holding the guard, which abandons it.
            Assert.NotNull(OnOtherThread(guid));

            using (var guard = SingleInstanceManager.GetInstance("SolleLorTest", guid))
            {
                Assert.NotNull(guard);
                Assert.Null(OnOtherThread(guid));
            }
        }
    }
}
