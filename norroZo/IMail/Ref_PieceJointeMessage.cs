/*
 * Describes message attachments stored in piece_jointe_imessage, written in batches; construction
 * builds a Ref_PieceJointe row and sets column access, and each added row takes its name from the
 * supplied fields.
 */
using RepMetier;
using RepCommon;
using norroZo;

namespace norroZo.IMail
{
	/// <summary>
	/// Liste des pièces jointes d'un message
	/// </summary>
	class Ref_PieceJointeMessage : TRefTable
	{
		public Ref_PieceJointeMessage() : base("piece_jointe_imessage") {
			TypeInsWrite=TypeInsWrite.Batch;
			
			EvConstruction +=
				delegate(object sender, TRefTable.EventArgsConstruction e) {
					TClassTable ligne=new TClassTable(e.Parent, new Ref_PieceJointe());

					// Every column is set to Select first, then the four listed columns are set to
					// Read.
					e.Parent.Comportement.ForceAll(TypeRW.Select);
					e.Parent.Comportement.Force(TypeRW.Read,
						"no_piece_jointe_imessage","no_imessage",
						"no_piece_jointe","nom");
				};

			EvAddNewClassTable +=
				delegate(object sender, EventArgsAddNewClassTable e) {
					// e.Champs must be a non-empty object array, and its first element becomes
					// nom; any other type or an empty array throws here.
					e.ClassTable["nom"]=((object[])e.Champs)[0];
				};

		}
	}
}
