/*
 * Previews how a selected Revit family would be placed for an imported part, and lets the user
 * tune that placement. It keeps three temporary elements in the document: a copy of the family
 * placed as an instance, a DirectShape box around it, and an optional reference plane. It moves
 * and rotates them with the same transform the mapping computes. Each placement control (alignment
 * track bars and check boxes, offsets, 90-degree rotations, reverse) calls UpdatePreview unless
 * the initializing flag is set. UpdatePreview rebuilds the temporary elements through
 * UpdateTemporaryFamilyInstance, restyles and isolates them in the 3D view, and shows that view in
 * a hosted PreviewControl.
 */
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Forms;
using System;
using System.Resources;
using System.Collections.Generic;
using System.Windows.Forms;
using form = System.Windows.Forms;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;


namespace SelveFen.UI.Import {
	public partial class ImportMappingFamilyPreviewPanel : UserControl {

		#region Members

		/// <summary>
		/// While true, control change handlers skip UpdatePreview, so batches of programmatic
		/// changes refresh the preview at most once, when the caller asks for it.
		/// </summary>
		bool initializing = false;

		ImportDocumentContents syrarioContents;
		int selectedFamilyId;
		Document document;
		ElementId viewId;

		ImportElementMEPPartsInstance syrarioPartsInstance;
		form.Form parentDialog;

		/// <summary>
		/// The rotation and move last applied to the temporary elements. They are set by
		/// CreateTemporaryFamilyInstance through its out arguments. UpdateTemporaryFamilyInstance
		/// undoes them before it applies and stores the next pair, so they must always match what
		/// is actually in the document.
		/// </summary>
		Matrix mappingRotateMatrix;
		DotCAD.Math.Point mappingMoveVector;

		/// <summary>
		/// Ids of the temporary preview elements; ElementId.InvalidElementId means none exists.
		/// Each is deleted and reset to invalid together with the others when the preview is
		/// rebuilt or fails.
		/// </summary>
		public ElementId SelectedFamilyInstanceId;
		public ElementId SelectedFamilyBoundingBoxId;
		public ElementId SelectedReferencePlaneId;

		/// <summary>
		/// Ids of the imported element and its box. They are only read here, to style and isolate
		/// them in the view alongside the family preview.
		/// </summary>
		public ElementId SyrarioElementId;
		public ElementId SyrarioElementBoundingBoxId;

		public int SelectedFamilyId {
			get { return this.selectedFamilyId; }
			// Setting the id probes each axis in turn. The axis angle is set to 90 for one
			// UpdateTemporaryFamilyInstance call, and that call's success enables or disables that
			// axis's rotation buttons. The old angle is then restored, and the temporary elements
			// made by the probes are deleted.
			set {
				this.selectedFamilyId = value;

				double angleZ = this.AngleZ;
				this.AngleZ = 90.0;
				this.EnabledRotationZ = this.UpdateTemporaryFamilyInstance(false);
				this.AngleZ = angleZ;

				double angleX = this.AngleX;
				this.AngleX = 90.0;
				this.EnabledRotationX = this.UpdateTemporaryFamilyInstance(false);
				this.AngleX = angleX;

				double angleY = this.AngleY;
				this.AngleY = 90.0;
				this.EnabledRotationY = this.UpdateTemporaryFamilyInstance(false);
				this.AngleY = angleY;

				// The probes leave temporary elements behind, so they are removed here; the next
				// UpdatePreview call recreates them with the real angles.
				if( this.SelectedFamilyInstanceId != ElementId.InvalidElementId ) {
					this.DeleteInstance( this.SelectedFamilyInstanceId );
					this.SelectedFamilyInstanceId = ElementId.InvalidElementId;
				}
				if( this.SelectedFamilyBoundingBoxId != ElementId.InvalidElementId ) {
					this.DeleteInstance( this.SelectedFamilyBoundingBoxId );
					this.SelectedFamilyBoundingBoxId = ElementId.InvalidElementId;
				}
				if( this.SelectedReferencePlaneId != ElementId.InvalidElementId ) {
					this.DeleteInstance( this.SelectedReferencePlaneId );
					this.SelectedReferencePlaneId = ElementId.InvalidElementId;
				}
			}
		}

		#endregion


		#region Inner Classes／Components (public)

		/// <summary>
		/// Maps the check box and track bar to the enum. Unchecked gives None; otherwise the track
		/// bar value plus one is used, so a track bar at 5 yields the enum member with value 6.
		/// </summary>
		public ImportMappingPartsItem.AlignmentZ AlignZ {
			get {
				if (!this.alignmentZCheckBox.Checked) return ImportMappingPartsItem.AlignmentZ.None;
				return (ImportMappingPartsItem.AlignmentZ)Enum.ToObject( typeof(ImportMappingPartsItem.AlignmentZ), this.alignmentZTrackBar.Value + 1 );
			}
			set {
				// Setting None only unchecks the box and leaves the track bar where it was; any
				// other value moves the track bar to value minus one.
				this.alignmentZCheckBox.Checked = (value != ImportMappingPartsItem.AlignmentZ.None);
				if (this.alignmentZCheckBox.Checked) this.alignmentZTrackBar.Value = ((int)value - 1);
			}
		}

		public ImportMappingPartsItem.AlignmentX AlignX {
			get {
				if( !this.alignmentXCheckBox.Checked ) return ImportMappingPartsItem.AlignmentX.None;
				return (ImportMappingPartsItem.AlignmentX)Enum.ToObject( typeof( ImportMappingPartsItem.AlignmentX ), this.alignmentXTrackBar.Value + 1 );
			}
			set {
				this.alignmentXCheckBox.Checked = (value != ImportMappingPartsItem.AlignmentX.None);
				if( this.alignmentXCheckBox.Checked ) this.alignmentXTrackBar.Value = ((int)value - 1);
			}
		}

		public ImportMappingPartsItem.AlignmentY AlignY {
			get {
				if( !this.alignmentYCheckBox.Checked ) return ImportMappingPartsItem.AlignmentY.None;
				return (ImportMappingPartsItem.AlignmentY)Enum.ToObject( typeof( ImportMappingPartsItem.AlignmentY ), this.alignmentYTrackBar.Value + 1 );
			}
			set {
				this.alignmentYCheckBox.Checked = (value != ImportMappingPartsItem.AlignmentY.None);
				if( this.alignmentYCheckBox.Checked ) this.alignmentYTrackBar.Value = ((int)value - 1);
			}
		}

		/// <summary>
		/// Offsets are held in up-down controls with three decimals and a range of -1000000 to
		/// 1000000; setting a value outside that range is rejected by NumericUpDown. Setting a
		/// value raises ValueChanged, which refreshes the preview unless initializing is set.
		/// </summary>
		public double OffsetZ {
			get { return Decimal.ToDouble( this.offsetZUpDown.Value ); }
			set { this.offsetZUpDown.Value = Convert.ToDecimal( value ); }
		}

		public double OffsetX {
			get { return Decimal.ToDouble( this.offsetXUpDown.Value ); }
			set { this.offsetXUpDown.Value = Convert.ToDecimal( value ); }
		}

		public double OffsetY {
			get { return Decimal.ToDouble( this.offsetYUpDown.Value ); }
			set { this.offsetYUpDown.Value = Convert.ToDecimal( value ); }
		}

		/// <summary>
		/// Rotation angles in degrees, changed in 90-degree steps by the rotation buttons and
		/// normalised with Angle.Revise360.
		/// </summary>
		public double AngleZ;
		public double AngleX;
		public double AngleY;

		/// <summary>
		/// Each getter reads only the L button, because the setter always sets both buttons of the
		/// pair together.
		/// </summary>
		public bool EnabledRotationZ{
			get{ return this.rotationZLButton.Enabled; } 
			set{
				this.rotationZLButton.Enabled = value;
				this.rotationZRButton.Enabled = value;
			}
		}
		public bool EnabledRotationX{
			get{ return this.rotationXLButton.Enabled; } 
			set{
				this.rotationXLButton.Enabled = value;
				this.rotationXRButton.Enabled = value;
			}
		}
		public bool EnabledRotationY{
			get{ return this.rotationYLButton.Enabled; } 
			set{
				this.rotationYLButton.Enabled = value;
				this.rotationYRButton.Enabled = value;
			}
		}

		public bool IsReverse {
			get { return this.reverseCheckBox.Checked; }
			set { this.reverseCheckBox.Checked = value; }
		}

		#endregion


		#region コンストラクタ (public)

		/// <summary>
		/// Stores the document context first, because the initial calls below and every later
		/// preview update read these fields.
		/// </summary>
		public ImportMappingFamilyPreviewPanel( form.Form parentDialog, ImportDocumentContents syrarioContents, Document document, ElementId viewId, ImportElementMEPPartsInstance syrarioPartsInstance ) {
			InitializeComponent();

			this.SelectedFamilyInstanceId = ElementId.InvalidElementId;
			this.SelectedFamilyBoundingBoxId = ElementId.InvalidElementId;
			this.SelectedReferencePlaneId = ElementId.InvalidElementId;

			this.parentDialog = parentDialog;
			this.syrarioContents = syrarioContents;
			this.document = document;
			this.viewId = viewId;
			this.syrarioPartsInstance = syrarioPartsInstance;

			// Default view mode shows the imported part and the family together.
			this.bothViewButton.Checked = true;

			// Suppress preview refreshes until the control states below are consistent.
			this.initializing = true;
			// For fittings and accessories, the placement panel and the view-mode buttons are
			// collapsed and only the family view is shown. The mode is fixed to the family view,
			// so the hidden buttons cannot change it.
			if (syrarioContents.Contents.MEPFamilies.TryGetValue( syrarioPartsInstance.MEPFamilyID, out RevitMEPFamily syrarioFamily )) {
				var categoryId = (BuiltInCategory)Enum.ToObject( typeof( BuiltInCategory ), syrarioFamily.CategoryID );
				if (ImportSettings.IsFittingOrAccessory( categoryId )) {
					this.splitContainer.Panel2Collapsed = true;
					this.bothViewButton.Checked = false;
					this.familyViewButton.Checked = true;
					this.viewSplitContainer.Panel1Collapsed = true;
				}
			}

			// Syncs each alignment panel's Enabled state with its check box, since the designer
			// does not do this.
			this.AlignmentCheckBox_CheckedChanged( this.alignmentZCheckBox, null );
			this.AlignmentCheckBox_CheckedChanged( this.alignmentXCheckBox, null );
			this.AlignmentCheckBox_CheckedChanged( this.alignmentYCheckBox, null );
			this.initializing = false;
		}

		/// <summary>
		/// Dispatcher callback that ends the frame passed to it, which lets PushFrame in DoEvents
		/// return.
		/// </summary>
		private object OnDispatcherOperation( object obj ) {

			if(obj is System.Windows.Threading.DispatcherFrame frame ) {
				frame.Continue = false;
			}

			return null;
		}
		/// <summary>
		/// Pushes a nested WPF dispatcher frame and queues, at Background priority, a callback that
		/// ends it. Work queued at higher priority is processed before the frame ends and the call
		/// returns.
		/// </summary>
		private void DoEvents() {
			System.Windows.Threading.DispatcherFrame dispatcherFrame = new System.Windows.Threading.DispatcherFrame();
			System.Windows.Threading.DispatcherOperationCallback callback = this.OnDispatcherOperation;
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background, callback, dispatcherFrame );
			System.Windows.Threading.Dispatcher.PushFrame( dispatcherFrame );
		}


		/// <summary>
		/// Deletes one element in its own transaction. Any exception is swallowed, and the finally
		/// block rolls back whenever the commit was not reached.
		/// </summary>
		public void DeleteInstance( ElementId elementId ) {

			Transaction transaction = new Transaction( document );
			try {

				transaction.Start( "CreateFamilyInstance" );

				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetClearAfterRollback( true );
				failOpt.SetFailuresPreprocessor( new DeleteElementFailuresPreprocessor() );
				transaction.SetFailureHandlingOptions( failOpt );

				this.document.Delete( elementId );

				transaction.Commit();

				// Clearing the reference after the commit marks success, so the finally block
				// rolls back only on failure.
				transaction = null;

			} catch( System.Exception ) {
			} finally {
				if( transaction != null ) transaction.RollBack();
			}
		}

		/// <summary>
		/// reCreateInstance deletes and rebuilds the temporary elements; reCreateControl disposes
		/// the hosted PreviewControl so a new one is made at the end.
		/// </summary>
		public void UpdatePreview(bool reCreateInstance, bool reCreateControl) {

			if( this.elementHost.Child != null &reCreateControl) {
				var control = this.elementHost.Child as Autodesk.Revit.UI.PreviewControl;
				control.Dispose();
				this.elementHost.Child = null;
			}

			// The temporary elements are brought up to date first, so the ids styled below are
			// current.
			this.UpdateTemporaryFamilyInstance( reCreateInstance );

			View3D view = this.document.GetElement(this.viewId) as View3D;
			// Nothing in the view is restyled when the view id does not resolve to a 3D view.
			if (view == null ) return;

			Transaction transaction = new Transaction(this.document);
			try {

				transaction.Start("SetView");

				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetClearAfterRollback(true);
				failOpt.SetFailuresPreprocessor(new DeleteElementFailuresPreprocessor());
				transaction.SetFailureHandlingOptions(failOpt);

				// The order of additions matters: the styling loop below picks colour, halftone
				// and transparency by list position. Only valid ids are added, so with all five
				// present, positions 0 and 1 are the imported box and element, 2 is the family
				// box, 3 the instance and 4 the plane.
				List<ElementId> elementIds = new List<ElementId>();
				if (this.SyrarioElementBoundingBoxId != ElementId.InvalidElementId) elementIds.Add( this.SyrarioElementBoundingBoxId );
				if (this.SyrarioElementId != ElementId.InvalidElementId) elementIds.Add( this.SyrarioElementId );
				if (this.SelectedFamilyBoundingBoxId != ElementId.InvalidElementId) elementIds.Add( this.SelectedFamilyBoundingBoxId );
				if (this.SelectedFamilyInstanceId != ElementId.InvalidElementId) elementIds.Add( this.SelectedFamilyInstanceId );
				if (this.SelectedReferencePlaneId != ElementId.InvalidElementId) elementIds.Add( this.SelectedReferencePlaneId );
				
				view.UnhideElements( elementIds );

				// Both-view mode keeps the boxes fully transparent (100) and the elements at 75 so
				// the two overlap legibly; single views use 25 throughout.
				bool bothView = this.bothViewButton.Checked;
				for( int i = 0; i < elementIds.Count; i++ ) {

					var oos = view.GetElementOverrides( elementIds[i] );
					if (oos != null) {

						Autodesk.Revit.DB.Color color = null;
						// The first two entries get a blue projection line and the rest red, which
						// tells the imported part apart from the family preview.
						if (i < 2) color = new Autodesk.Revit.DB.Color(63, 63, 255);
						else color = new Autodesk.Revit.DB.Color(191,0,0);
						view.SetElementOverrides( elementIds[i], oos.SetProjectionLineColor( color ) );

						// Positions 0 and 2 (the two boxes when all ids are present) are drawn
						// halftone.
						if (i == 0 || i == 2){
							view.SetElementOverrides(elementIds[i], oos.SetHalftone(true));
						}

						// The overrides are read back so the transparency builds on the colour and
						// halftone just applied.
						oos = view.GetElementOverrides( elementIds[i] );
						if (bothView) {
							if (i == 0 || i == 2) oos = oos.SetSurfaceTransparency( 100 );
							else oos = oos.SetSurfaceTransparency( 75 );
						} else {
							oos = oos.SetSurfaceTransparency( 25 );
						}

						view.SetElementOverrides( elementIds[i], oos );
					}
				}
				// In a single view the boxes are hidden, and then the side not being shown is
				// hidden: the imported element in family view, or the instance and plane in parts
				// view.
				if (!this.bothViewButton.Checked) {
					if (this.SyrarioElementBoundingBoxId != ElementId.InvalidElementId) view.HideElementTemporary( this.SyrarioElementBoundingBoxId );
					if (this.SelectedFamilyBoundingBoxId != ElementId.InvalidElementId) view.HideElementTemporary( this.SelectedFamilyBoundingBoxId );
				}
				if(this.familyViewButton.Checked) {
					if (this.SyrarioElementId != ElementId.InvalidElementId) view.HideElementTemporary( this.SyrarioElementId );
				} else if( this.partsViewButton.Checked ) {
					if (this.SelectedFamilyInstanceId != ElementId.InvalidElementId) view.HideElementTemporary( this.SelectedFamilyInstanceId );
					if (this.SelectedReferencePlaneId != ElementId.InvalidElementId) view.HideElementTemporary( this.SelectedReferencePlaneId );
				}
				// Isolation is then made permanent, so the hosted preview keeps this visibility
				// without relying on temporary view state.
				view.IsolateElementsTemporary( elementIds );
				view.DisplayStyle = DisplayStyle.HLR;
				view.ConvertTemporaryHideIsolateToPermanent();

				transaction.Commit();

				transaction = null;

			} catch (System.Exception) {
			} finally {
				if (transaction != null) transaction.RollBack();
			}

			// A new PreviewControl is created only when none is hosted: on first use, or after
			// reCreateControl disposed the old one.
			if (this.elementHost.Child == null) {
				this.elementHost.Child = new PreviewControl( this.document, this.viewId);
			}

			this.elementHost.Refresh();
			this.elementHost.Refresh();

		}

		/// <summary>
		/// Returns true only when both the parameter transaction and the move/rotate transaction
		/// commit. On any failure all three temporary elements are deleted and their ids reset, so
		/// the caller never keeps a half-updated preview.
		/// </summary>
		public bool UpdateTemporaryFamilyInstance( bool reCreateInstance ) {

			FamilyInstance familyInstance = null;
			DirectShape boundingBox = null;
			ReferencePlane referencePlane = null;

			// Full rebuild: drop the current temporary elements so a fresh instance is created
			// below.
			if( reCreateInstance ) {
				if (this.SelectedFamilyInstanceId != ElementId.InvalidElementId) this.DeleteInstance( this.SelectedFamilyInstanceId );
				if (this.SelectedFamilyBoundingBoxId != ElementId.InvalidElementId) this.DeleteInstance( this.SelectedFamilyBoundingBoxId );
				if (this.SelectedReferencePlaneId != ElementId.InvalidElementId) this.DeleteInstance(this.SelectedReferencePlaneId);
				this.SelectedFamilyInstanceId = ElementId.InvalidElementId;
				this.SelectedFamilyBoundingBoxId = ElementId.InvalidElementId;
				this.SelectedReferencePlaneId = ElementId.InvalidElementId;
			}


			// With no instance yet, one is created together with its reference plane, if any;
			// otherwise the existing elements are looked up by id.
			if (this.SelectedFamilyInstanceId == ElementId.InvalidElementId) {

				familyInstance = this.CreateTemporaryFamilyInstance( ref referencePlane );
				if( familyInstance != null ) this.SelectedFamilyInstanceId = familyInstance.Id;
				if (referencePlane != null) this.SelectedReferencePlaneId = referencePlane.Id;

			} else {

				familyInstance = this.document.GetElement( this.SelectedFamilyInstanceId ) as FamilyInstance;
				referencePlane = this.document.GetElement(this.SelectedReferencePlaneId) as ReferencePlane;

			}

			// Creation or lookup failed, so there is nothing to place; the ids are reset so the
			// next call tries to create again.
			if( familyInstance == null ) {
				this.SelectedFamilyInstanceId = ElementId.InvalidElementId;
				this.SelectedReferencePlaneId = ElementId.InvalidElementId;
				return false;
			}

			// The parent must be an ImportMappingFamilyDialog; its selected mapping item supplies
			// the type and instance parameters and the placement transform.
			var importMappingForm = this.parentDialog as ImportMappingFamilyDialog;
			var syrarioPartsItem = importMappingForm.SelectedMappingPartsItem;

			bool updateSuccessful = false;

			// ファミリインスタンスのパラメータを設定
			Transaction transaction = new Transaction( document );
			try {

				transaction.Start( "SetParameter" );

				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetClearAfterRollback( true );
				failOpt.SetFailuresPreprocessor( new DeleteElementFailuresPreprocessor() );
				transaction.SetFailureHandlingOptions( failOpt );

				// Type parameters are written to the instance's symbol, which is the preview copy
				// made in CreateTemporaryFamilyInstance, so the family's own type is not changed.
				this.syrarioContents.ParametersManager.SetMappingParameterToFamilySymbol( familyInstance.Symbol, this.syrarioPartsInstance, syrarioPartsItem.TypeParameters, true );
				ImportParametersManager.SetMappingParameterToElement( familyInstance, this.syrarioPartsInstance, syrarioPartsItem.InstanceParameters );

				if( transaction.Commit() == TransactionStatus.Committed ) {
					updateSuccessful = true;
				}
				transaction = null;

			} catch( System.Exception ex ) {
				// A parameter failure is shown to the user; updateSuccessful stays false, so the
				// cleanup at the end removes the temporary elements.
				MessageBox.Show( ex.Message );
			} finally {
				if( transaction != null ) transaction.RollBack();
			}

			// パラメータの設定に成功したので、バウンディングボックスの作成と回転移動を行う。
			if( updateSuccessful ) {
				updateSuccessful = false;

				// The box is rebuilt around the instance as it now stands, after the parameter
				// change, then given the same undo/redo transform as the instance so both stay
				// aligned.
				if( this.SelectedFamilyBoundingBoxId != ElementId.InvalidElementId ) {
					this.DeleteInstance( this.SelectedFamilyBoundingBoxId );
					this.SelectedFamilyBoundingBoxId = ElementId.InvalidElementId;
				}
				if (familyInstance != null) {
					boundingBox = importMappingForm.CreateTemporaryBoundingBoxDirectShape(this.viewId, ImportElement.GetBoundingBox( familyInstance, this.document.GetElement(this.viewId) as View ));
					if( boundingBox != null ) this.SelectedFamilyBoundingBoxId = boundingBox.Id;
				}

				transaction = new Transaction( this.document );
				try {

					transaction.Start( "Rotate" );

					FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
					failOpt.SetClearAfterRollback( true );
					failOpt.SetFailuresPreprocessor( new DeleteElementFailuresPreprocessor() );
					transaction.SetFailureHandlingOptions( failOpt );


					// Undo the previous placement in reverse order: move back by the stored
					// vector, then rotate by the inverse of the stored matrix about the part's
					// point. When a reference plane exists it is moved instead of the instance.
					if(referencePlane != null) ImportElement.MoveElement( referencePlane, -this.mappingMoveVector );
					else ImportElement.MoveElement( familyInstance, -this.mappingMoveVector );
					ImportElement.MoveElement( boundingBox, -this.mappingMoveVector );

					if(referencePlane != null) ImportElement.RotateElement( referencePlane, syrarioPartsInstance.Point, this.mappingRotateMatrix.Inverse() );
					else ImportElement.RotateElement( familyInstance, syrarioPartsInstance.Point, this.mappingRotateMatrix.Inverse() );
					ImportElement.RotateElement( boundingBox, syrarioPartsInstance.Point, this.mappingRotateMatrix.Inverse() );

					// Mirroring is cleared first and reapplied only when IsReverse is set, so
					// repeated updates do not toggle it back and forth.
					if( familyInstance.Mirrored ) {
						ImportElement.MirrorElement( familyInstance );
					}

					if (this.IsReverse ){
						ImportElement.MirrorElement( familyInstance );
					}

					// The new rotation is computed and stored before it is applied, so the next
					// update can undo exactly this rotation.
					this.mappingRotateMatrix = syrarioPartsInstance.GetMappingMatrix( syrarioPartsItem );

					if(referencePlane != null) ImportElement.RotateElement( referencePlane, syrarioPartsInstance.Point, this.mappingRotateMatrix );
					else ImportElement.RotateElement( familyInstance, syrarioPartsInstance.Point, this.mappingRotateMatrix );
					ImportElement.RotateElement( boundingBox, syrarioPartsInstance.Point, this.mappingRotateMatrix );

					// The move vector is computed after the rotation, from the instance in its
					// rotated state, and is stored for the next undo.
					this.mappingMoveVector = syrarioPartsInstance.GetMappingMoveVector( this.syrarioContents, familyInstance, syrarioPartsItem );

					if(referencePlane != null) ImportElement.MoveElement( referencePlane, this.mappingMoveVector );
					else ImportElement.MoveElement( familyInstance, this.mappingMoveVector );
					ImportElement.MoveElement( boundingBox, this.mappingMoveVector );


					if( transaction.Commit() == TransactionStatus.Committed ) {
						updateSuccessful = true;
					}
					transaction = null;

				} catch( System.Exception ) {
				} finally {
					if( transaction != null ) transaction.RollBack();
				}

			}
			// Any failed step leaves no temporary elements behind.
			if( !updateSuccessful ) {
				if(this.SelectedFamilyInstanceId != ElementId.InvalidElementId) this.DeleteInstance( this.SelectedFamilyInstanceId );
				if (this.SelectedFamilyBoundingBoxId != ElementId.InvalidElementId) this.DeleteInstance( this.SelectedFamilyBoundingBoxId );
				if (this.SelectedReferencePlaneId != ElementId.InvalidElementId) this.DeleteInstance(this.SelectedReferencePlaneId);
				this.SelectedFamilyInstanceId = ElementId.InvalidElementId;
				this.SelectedFamilyBoundingBoxId = ElementId.InvalidElementId;
				this.SelectedReferencePlaneId = ElementId.InvalidElementId;
			}

			this.elementHost.Update();

			return updateSuccessful;
		}

		/// <summary>
		/// Creates the preview instance from a copy of the selected family type. The created
		/// reference plane, if any, is returned through referencePlane. Returns null when the
		/// family, type or copy cannot be found or made, or when element creation throws or returns
		/// nothing.
		/// </summary>
		public FamilyInstance CreateTemporaryFamilyInstance(ref ReferencePlane referencePlane) {

			// The family is looked up by the integer id set through SelectedFamilyId.
			var family = this.document.GetElement( new ElementId( (long)this.SelectedFamilyId ) ) as Family;
			if( family == null ) return null;

			FamilySymbol familySymbol = null;			
			foreach( ElementId familySymbolId in family.GetFamilySymbolIds() ) {
				var fSymbol = this.document.GetElement( familySymbolId ) as FamilySymbol;
				// The type is matched by name against the dialog's selected type name; the first
				// match wins.
				if( fSymbol != null && fSymbol.Name == (this.parentDialog as ImportMappingFamilyDialog).SelectedTypeName ) {
					familySymbol = fSymbol;
					break;
				}
			}

			referencePlane = null;
			if( familySymbol == null ) return null;

			// 複製先の取得
			FamilySymbol duplicateFamilySymbol = null;
			// The preview works on a copy under this fixed name. Any leftover copy with the same
			// name is deleted before duplicating, so the copy always starts from the current type
			// values.
			string duplicateName = familySymbol.Name + "(____Syrario_Preview_Mode____)";

			foreach( ElementId familySymbolId in family.GetFamilySymbolIds() ) {
				var symbol = this.document.GetElement( familySymbolId ) as FamilySymbol;
				if( symbol == null ) continue;

				if( symbol.Name == duplicateName ) {
					duplicateFamilySymbol = symbol;
					break;
				}
			}

			// ファミリタイプを複製
			Transaction transaction = new Transaction( document );
			try {

				transaction.Start( "Duplicate" );

				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetClearAfterRollback( true );
				failOpt.SetFailuresPreprocessor( new DeleteElementFailuresPreprocessor() );
				transaction.SetFailureHandlingOptions( failOpt );

				if( duplicateFamilySymbol != null ) {
					this.document.Delete( duplicateFamilySymbol.Id );
				}

				// 複製
				familySymbol = familySymbol.Duplicate( duplicateName ) as FamilySymbol;

				transaction.Commit();
				transaction = null;

			} catch( System.Exception ) {
				familySymbol = null;
			} finally {
				if( transaction != null ) transaction.RollBack();
			}
			if( familySymbol == null ) return null;


			ElementArray revitElements = null;
			// Creation also returns the rotation and move it applied, through the out arguments,
			// into the stored transform fields, which UpdateTemporaryFamilyInstance later undoes.
			// Exceptions leave revitElements null and the method returns null.
			try {
				//マッピングルールに基づきファミリインスタンスを作成する。
				revitElements = this.syrarioPartsInstance.CreateRevitElement( this.syrarioContents,
					familySymbol,
					(this.parentDialog as ImportMappingFamilyDialog).SelectedMappingPartsItem,
					null,
					document,
					true,
					out this.mappingRotateMatrix,
					out this.mappingMoveVector
				);
			} catch( System.Exception ) {
			}
			if( revitElements == null ) return null;

			FamilyInstance returnValue = null;
			// When several elements of one kind are returned, the last FamilyInstance and the last
			// ReferencePlane win.
			foreach( var item in revitElements ) {
				if (item is FamilyInstance) {
					returnValue = item as FamilyInstance;
				} else if (item is ReferencePlane) {
					referencePlane = item as ReferencePlane;
				}
			}
			return returnValue;

		}

		/// <summary>
		/// Removes the three temporary elements and resets their ids.
		/// </summary>
		public void DeleteFamilyInstance() {
			if( this.SelectedFamilyInstanceId != ElementId.InvalidElementId ) {
				this.DeleteInstance( this.SelectedFamilyInstanceId );
				this.SelectedFamilyInstanceId = ElementId.InvalidElementId;
			}
			if( this.SelectedFamilyBoundingBoxId != ElementId.InvalidElementId ) {
				this.DeleteInstance( this.SelectedFamilyBoundingBoxId );
				this.SelectedFamilyBoundingBoxId = ElementId.InvalidElementId;
			}
			if( this.SelectedReferencePlaneId != ElementId.InvalidElementId ) {
				this.DeleteInstance( this.SelectedReferencePlaneId );
				this.SelectedReferencePlaneId = ElementId.InvalidElementId;
			}
		}

		/// <summary>
		/// The initializing flag keeps each control's change handler from refreshing; one
		/// UpdatePreview at the end applies all the resets together. Setting the alignments to None
		/// also unchecks the boxes, which disables their panels.
		/// </summary>
		public void ResetPlacementParameters() {
			this.initializing = true;
			this.AlignZ = ImportMappingPartsItem.AlignmentZ.None;
			this.AlignX = ImportMappingPartsItem.AlignmentX.None;
			this.AlignY = ImportMappingPartsItem.AlignmentY.None;
			this.OffsetZ = 0.0;
			this.OffsetX = 0.0;
			this.OffsetY = 0.0;
			this.AngleZ = 0.0;
			this.AngleX = 0.0;
			this.AngleY = 0.0;
			this.initializing = false;
			this.UpdatePreview( false, false );
		}
		#endregion


		#region イベント ハンドラ (from GUI)

		private void ImportMappingFamilyPreviewPanel_Load( object sender, EventArgs e ) {

			// The bottom (fixed) panel is given 314 pixels scaled by the default auto-scale
			// factor, the placement panel fills it below its top, and the reset button sits at its
			// bottom edge.
			this.splitContainer.SplitterDistance = this.splitContainer.Height - (int)Calc.Round( 314 * FormAttribute.DefaultAutoScaleFactor.Height, 0 );
			this.placementPanel.Height = this.splitContainer.Panel2.Height - this.placementPanel.Top;
			this.resetButton.Top = this.placementPanel.Height - this.resetButton.Height;

			// The view-mode button strip is given 25 scaled pixels.
			this.viewSplitContainer.SplitterDistance = (int)Calc.Round( 25 * FormAttribute.DefaultAutoScaleFactor.Height, 0 );

		}

		/// <summary>
		/// Invalidates the hosted preview whenever the preview side is laid out, so it is redrawn
		/// at the new size.
		/// </summary>
		private void SplitContainer1_Panel1_Layout( object sender, LayoutEventArgs e ) {
			this.elementHost.Invalidate();
		}

		#region ビューボタン
		/// <summary>
		/// The three view buttons act as a radio group: all are cleared and only the clicked one is
		/// checked.
		/// </summary>
		private void ViewButton_ButtonClick( object sender, EventArgs e ) {
			FlatButton button = sender as FlatButton;
			if( button == null ) return;

			this.partsViewButton.Checked = false;
			this.familyViewButton.Checked = false;
			this.bothViewButton.Checked = false;
			button.Checked = true;

			if( !this.initializing ) {
				this.UpdatePreview(false, false);
			}
		}
		#endregion

		#region 配置パラメータ
		/// <summary>
		/// Enables or disables the matching alignment panel.
		/// </summary>
		private void AlignmentCheckBox_CheckedChanged( object sender, EventArgs e ) {
			var checkBox = sender as CheckBox;
			if( checkBox == null ) return;
			if( !checkBox.Name.StartsWith( "alignment" ) ) return;

			// The first ten characters give the axis prefix, for example "alignmentZCheckBox"
			// becomes "alignmentZ", which matches "alignmentZPanel". The track bars share the
			// prefix but are excluded by the Panel type test.
			string name = checkBox.Name.Substring( 0, 10 );

			// Only direct children of placementPanel are searched, and the loop stops at the first
			// matching panel.
			foreach( Control control in this.placementPanel.Controls ) {
				if( control is form.Panel && control.Name.StartsWith( name ) ) {
					control.Enabled = checkBox.Checked;
					break;
				}
			}

			if( !this.initializing ) {
				this.UpdatePreview(false, false);
			}
		}
		/// <summary>
		/// Shared by all three track bars; the preset buttons refresh the preview indirectly by
		/// setting the track bar value.
		/// </summary>
		private void AlignmentTrackBar_ValueChanged( object sender, EventArgs e ) {

			if( !this.initializing ) {
				this.UpdatePreview(false, false);
			}
		}
		#endregion

		#region 回転・リセットボタン
		/// <summary>
		/// Turns the axis named in the button by 90 degrees: R subtracts 90 and L adds 90, and the
		/// result is normalised with Angle.Revise360.
		/// </summary>
		private void RotationButton_ButtonClick( object sender, EventArgs e ) {
			var button = sender as FlatButton;
			if( button == null ) return;

			// "rotation" is eight characters, so for "rotationZLButton" the two characters from
			// index 8 are "ZL": axis Z, direction L.
			var direction = button.Name.Substring( 8, 2 );

			switch( direction[ 0 ] ) {
				case 'Z':
					if( direction[ 1 ] == 'R' ) this.AngleZ = Angle.Revise360( this.AngleZ - 90.0 );
					else this.AngleZ = Angle.Revise360( this.AngleZ + 90.0 );
					break;

				case 'X':
					if( direction[ 1 ] == 'R' ) this.AngleX = Angle.Revise360( this.AngleX - 90.0 );
					else this.AngleX = Angle.Revise360( this.AngleX + 90.0 );
					break;

				case 'Y':
					if( direction[ 1 ] == 'R' ) this.AngleY = Angle.Revise360( this.AngleY - 90.0 );
					else this.AngleY = Angle.Revise360( this.AngleY + 90.0 );
					break;
			}

			if( !this.initializing ) {
				this.UpdatePreview(false, false);
			}
		}

		/// <summary>
		/// ResetPlacementParameters already refreshes the preview and clears initializing, so this
		/// check passes and the preview is refreshed a second time.
		/// </summary>
		private void ResetButton_ButtonClick( object sender, EventArgs e ) {

			this.ResetPlacementParameters();

			if( !this.initializing ) {
				this.UpdatePreview(false, false);
			}
		}

		private void OffsetUpDown_ValueChanged( object sender, EventArgs e ) {

			if( !this.initializing ) {
				this.UpdatePreview(false, false);
			}
		}
		#endregion
		#region プリセットボタン
		/// <summary>
		/// Sets the track bar to an end or the middle (0, 5 or 10). The track bar's own
		/// ValueChanged handler then refreshes the preview; setting the value it already holds
		/// raises no event.
		/// </summary>
		private void AlignmentZButton_ButtonClick( object sender, EventArgs e ) {
			var button = sender as FlatButton;
			if( button == null ) return;

			if( button.Name.Contains( "Lower" ) ) this.alignmentZTrackBar.Value = 0;
			else if( button.Name.Contains( "Center" ) ) this.alignmentZTrackBar.Value = 5;
			else if( button.Name.Contains( "Upper" ) ) this.alignmentZTrackBar.Value = 10;
		}
		private void AlignmentXButton_ButtonClick( object sender, EventArgs e ) {
			var button = sender as FlatButton;
			if( button == null ) return;

			if( button.Name.Contains( "Left" ) ) this.alignmentXTrackBar.Value = 0;
			else if( button.Name.Contains( "Center" ) ) this.alignmentXTrackBar.Value = 5;
			else if( button.Name.Contains( "Right" ) ) this.alignmentXTrackBar.Value = 10;
		}
		private void AlignmentYButton_ButtonClick( object sender, EventArgs e ) {
			var button = sender as FlatButton;
			if( button == null ) return;

			if( button.Name.Contains( "Bottom" ) ) this.alignmentYTrackBar.Value = 0;
			else if( button.Name.Contains( "Center" ) ) this.alignmentYTrackBar.Value = 5;
			else if( button.Name.Contains( "Top" ) ) this.alignmentYTrackBar.Value = 10;
		}
		#endregion

		/// <summary>
		/// When not initializing, the preview is updated twice in a row.
		/// </summary>
		private void ReverseCheckBox_CheckedChanged( object sender, EventArgs e ) {
			if (!this.initializing) {
				this.UpdatePreview( false, false );
				this.UpdatePreview( false, false );
			}
		}
		#endregion


	}
}
