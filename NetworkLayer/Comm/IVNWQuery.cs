namespace NetworkLayer.Comm
{
   /// <summary>
   /// A query that a daemon serves.
   /// </summary>
   public interface IVNWQuery
   {
      /// <summary>
      /// Checks the request: null when valid (its parsed arguments in args), otherwise the packet
      /// to answer instead of running the query.
      /// </summary>
      VNWPacket ValidateQuery( VNWSlot slot, TemplateObjet.ProgressTraitment traitment, VNWPacket request, out object[] args);

      /// <summary>
      /// Runs the query and returns its answer; null answers nothing.
      /// </summary>
      VNWPacket ExecuteQuery( VNWSlot slot, TemplateObjet.ProgressTraitment traitment, VNWPacket request, object[] args);
   }
}
