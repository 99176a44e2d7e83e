/*
 * Lets the user pick one optional mapping parameter to add for an entity type. The caller sets
 * UsingParameters, then calls SetMappingParameterNames to fill the list with the options not yet
 * in use. It shows the dialog only if that call returned true, and reads MappingParameter after
 * OK. Each list entry is a TagParameter that pairs a parameter with its entity type, so the combo
 * box can show a readable label.
 */
using static SelveFen.UI.Export.ExportSettings;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelveFen.UI.Export
{
  public class ExportFamilyMappingEditAddParameterDialog : Form
  {
    /// <summary>
    /// Combo box entry. Parameter is what MappingParameter returns, and EntityTypeName is used only
    /// to build the shown label.
    /// </summary>
    public class TagParameter
    {
      public ExportFamilyMapping.MappingParameter Parameter;
      public string EntityTypeName;
      
      /// <summary>
      /// The combo box shows this text, the label looked up for the entity type and parameter.
      /// </summary>
      public override string ToString()
      {
        return ExportSettings.ExportFamilyMapping.GetParameterName(EntityTypeName, Parameter);
      }
    }
    
    
    private ComboBox parameterComboBox;
    private Label label2;
    private Button cancelButton;
    private Button okButton;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Parameters the caller already has. SetMappingParameterNames skips them. The field can be set
    /// only through the write-only UsingParameters property.
    /// </summary>
    private List<ExportFamilyMapping.MappingParameter> usingParameters;

    
    public ExportFamilyMappingEditAddParameterDialog()
    {
      // If InitializeComponent or the font setup throws, the half-built form is disposed before
      // the exception leaves the constructor.
      bool initialized = false;
      try
      {
        InitializeComponent();
        SelveFen.LanguageText.SetupDefaultFont(this);
        initialized = true;
      }
      finally
      {
        if (!initialized)
          base.Dispose(true);
      }
    }


    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportFamilyMappingEditAddParameterDialog));
      this.parameterComboBox = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // parameterComboBox
      // 
      resources.ApplyResources(this.parameterComboBox, "parameterComboBox");
      this.parameterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.parameterComboBox.FormattingEnabled = true;
      this.parameterComboBox.Name = "parameterComboBox";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // FamilyMappingEditAddParameterDialog
      // 
      this.AcceptButton = this.okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.parameterComboBox);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FamilyMappingEditAddParameterDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
    }
    
    
    /// <summary>
    /// Write-only. The list is kept by reference and read only when SetMappingParameterNames runs.
    /// </summary>
    public List<ExportFamilyMapping.MappingParameter> UsingParameters
    {
      set
      {
        usingParameters = value;
      }
    }
    
    
    public ExportFamilyMapping.MappingParameter MappingParameter
    {
      get
      {
        // With no selection, None is returned instead of an item.
        if (parameterComboBox.SelectedIndex >= 0 && parameterComboBox.SelectedIndex < parameterComboBox.Items.Count)
          return ((TagParameter)parameterComboBox.Items[parameterComboBox.SelectedIndex]).Parameter;
        else
          return ExportFamilyMapping.MappingParameter.None;
      }
    }
    
    
    /// <summary>
    /// UsingParameters must be set before this call. Parameters already in use are left out; false
    /// means nothing is left to add, and otherwise the first item is selected.
    /// </summary>
    public bool SetMappingParameterNames(string entityTypeName)
    {
      foreach (ExportFamilyMapping.MappingParameter parameter in ExportSettings.ExportFamilyMapping.GetEntityOptionParameterNames(entityTypeName))
      {
        if (!usingParameters.Contains(parameter))
        {
          TagParameter tagParameter = new TagParameter();
          tagParameter.EntityTypeName = entityTypeName;
          tagParameter.Parameter      = parameter;
          // Entries keep the order in which GetEntityOptionParameterNames yields them, so index 0,
          // selected below, is the first unused option.
          parameterComboBox.Items.Add(tagParameter);
        }
      }
      if (parameterComboBox.Items.Count == 0)
        return false;
      parameterComboBox.SelectedIndex = 0;
      return true;
    }
    
    
    /// <summary>
    /// On the disposing path, base.Dispose(true) sits in finally, so the form is released even when
    /// the container's Dispose throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          if (this.components != null)
            this.components.Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
  }
}
