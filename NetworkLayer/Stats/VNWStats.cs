using System.Threading;

namespace NetworkLayer.Stats
{
   /// <summary>
   /// A thread-safe counter that also adds into its parent counter.
   /// </summary>
   public class VNWStatCounter
   {
      private readonly VNWStatCounter _Parent;
      private long _Total;

      public VNWStatCounter(VNWStatCounter parent = null)
      {
         _Parent = parent;
      }

      public long Total { get { return Interlocked.Read(ref _Total); } }

      public void Collect(long n)
      {
         Interlocked.Add(ref _Total, n);
         if (_Parent != null) _Parent.Collect(n);
      }
   }

   /// <summary>
   /// Totals of a daemon for one kind of network path.
   /// </summary>
   public class VNWDaemonStats
   {
      public readonly VNWStatCounter Connects = new VNWStatCounter();
      public readonly VNWStatCounter Receive = new VNWStatCounter();
      public readonly VNWStatCounter Send = new VNWStatCounter();
   }

   /// <summary>
   /// Bytes received and sent on one link, added into the daemon's totals.
   /// </summary>
   public class VNWLinkDuplexStats
   {
      public readonly VNWStatCounter Receive;
      public readonly VNWStatCounter Send;

      public VNWLinkDuplexStats(VNWDaemonStats parent, string linkName)
      {
         Receive = new VNWStatCounter(parent == null ? null : parent.Receive);
         Send = new VNWStatCounter(parent == null ? null : parent.Send);
      }
   }
}
