/*
 * Holds a delegate either strongly or weakly. The weak form keeps only a WeakReference to the
 * delegate's target, with the method and the delegate type, and builds a new delegate on each read
 * of Target, so the subscriber can be collected; Target is null from then on. A static method has
 * no target and is always there.
 */
using System;
using System.Reflection;

namespace VirtualCamera.UICore
{
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _weakTarget;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive)
            {
                _delegate = @delegate;
            }
            else
            {
                _weakTarget = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                {
                    return _delegate;
                }

                if (_method.IsStatic)
                {
                    return Delegate.CreateDelegate(_delegateType, _method);
                }

                object target = _weakTarget.Target;
                if (target == null)
                {
                    return null;
                }

                return Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
