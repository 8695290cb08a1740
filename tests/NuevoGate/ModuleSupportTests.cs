/*
 * Tests the module support code in the nuevo assembly through Module1. It covers the order in
 * which registered uninitializers run, an auto_gcroot slot that owns a WebUtil.Authorization,
 * CRT-backed allocation helpers, a reference-counted lock, and the search for a free loopback
 * port.
 */
extern alias nuevo;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace ObsaDex.Tests.Nuevo
{
    using Module1 = nuevo::Module1;
    using CrtImplementationDetails = nuevo::CrtImplementationDetails;
    using WebUtil = nuevo::WebUtil;
    using auto_gcroot_Authorization = nuevo::auto_gcroot_Authorization;

    public unsafe class ModuleSupportTests
    {
        [Fact]
        public void UninitializerRunsRegisteredHandlersLastFirstOnUnload()
        {
            var calls = new List<string>();
            var args = new EventArgs();
            // Each handler checks for this exact args instance, so calls from any other unload
            // event are ignored.
            Module1.RegisterModuleUninitializer((s, e) => { if (e == args) calls.Add("first"); });
            Module1.RegisterModuleUninitializer((s, e) => { if (e == args) calls.Add("second"); });

            // Calling the private SingletonDomainUnload through reflection on the singleton runs
            // what a domain unload would run.
            typeof(CrtImplementationDetails.ModuleUninitializer).GetMethod("SingletonDomainUnload", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer, new object[] { this, args });

            // Handlers run in reverse order of registration.
            Assert.Equal(new[] { "second", "first" }, calls);
        }

        [Fact]
        public void AuthorizationRootDisposesWhatItReplacesAndCancelsSignIn()
        {
            // 24 raw bytes from Module1.@new hold the root. The same slot is later used as an
            // AuthorizationImpl and stored as the second field of an Authorization.
            var slot = (long*) Module1.@new(24uL);
            var root = (auto_gcroot_Authorization*) slot;
            var first = new WebUtil.Authorization();
            var second = new WebUtil.Authorization();

            Module1.InitAuthorization(root, first);
            Assert.True(Module1.HasAuthorization(root));
            // Resetting the root to the object it already holds does not dispose it, so
            // CancelSignIn still works afterwards.
            Module1.ResetAuthorization(root, first);
            first.CancelSignIn();

            Module1.ResetAuthorization(root, second);
            // Replacing the held object with a different one disposes the old object.
            Assert.Throws<ObjectDisposedException>(() => first.CancelSignIn());
            Assert.Same(second, Module1.GetAuthorization(root));
            Module1.CancelSignIn((WebUtil.Native.AuthorizationImpl*) slot);

            long* authorization = stackalloc long[2];
            // The second 8-byte field of the Authorization points at the slot that holds the root.
            authorization[1] = (long) slot;
            Module1.DestroyAuthorization((WebUtil.Native.Authorization*) authorization);
            Assert.Throws<ObjectDisposedException>(() => second.CancelSignIn());
        }

        [Fact]
        public void AllocationHelpersAllocateAndFreeThroughTheCRuntime()
        {
            // A count of zero gives null rather than an empty block.
            Assert.True(Module1.Allocate(0uL, 2uL, true) == null);
            var chars = (char*) Module1.Allocate(4uL, 2uL, true);
            // Writing the last of the 4 two-byte elements shows the whole requested range can be
            // used.
            chars[3] = 'x';
            Module1.Deallocate(chars, 4uL, 2uL);

            Module1.DeleteBuffer(Module1.NewArray(8uL));
            // DeleteBuffer accepts null.
            Module1.DeleteBuffer(null);
        }

        [Fact]
        public void LockLivesWhileReferencedAndIsEnteredOnlyWhenPresent()
        {
            // The lock cannot be entered before it exists.
            Assert.False(Module1.TryEnterLock());
            Assert.True(Module1.InitializeLock());
            // Each InitializeLock adds a reference, so after two calls it takes two ReleaseLock
            // calls to remove the lock.
            Assert.True(Module1.InitializeLock());
            Assert.True(Module1.TryEnterLock());
            Assert.True(Module1.TryExitLock());

            Module1.ReleaseLock();
            Assert.True(Module1.HasLock());
            Module1.ReleaseLock();
            Assert.False(Module1.HasLock());
            // Once the lock is gone, exiting fails as well.
            Assert.False(Module1.TryExitLock());
        }

        [Fact]
        public void RandomLoopbackPortIsFreeToListenOn()
        {
            var port = Module1.FindRandomLoopbackPort();
            Assert.InRange(port, 1, 65535);

            var listener = new TcpListener(IPAddress.Loopback, port);
            // Start throws if the port is in use, so binding it proves the port was free at that
            // moment.
            listener.Start();
            listener.Stop();
        }
    }
}
