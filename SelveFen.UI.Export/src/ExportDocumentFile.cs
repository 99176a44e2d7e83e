using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DotCAD.Math;
using SelveFen.Documents;
using SelveFen.Forms;
using Point = DotCAD.Math.Point;

namespace SelveFen.UI.Export
{
    /// <summary>
    /// 出力ファイルのクラス
    /// The export file: fills a SelveFen.Documents.RevitFile (application, location, project
    /// information, one contents per document) and saves it as a FromRevit file. The file's
    /// temporary folder holds what goes into the archive (documents, DWG symbols); the caller
    /// deletes it.
    /// </summary>
    public class ExportDocumentFile
    {
        private RevitFile file;

        public ExportDocumentFile()
        {
            file = new RevitFile(Application.CreateTemporaryFolder());
            // 組込みカテゴリの表 (名前 <-> ID)
            // Built-in category table (name <-> ID), from the Revit enum.
            foreach (BuiltInCategory category in Enum.GetValues(typeof(BuiltInCategory)))
            {
                file.SetBuiltInCategory((int)category, category.ToString());
            }
        }

        public RevitFile File
        {
            get { return file; }
        }

        /// <summary>
        /// Generator (this add-in's version) and the Revit version, build and language.
        /// </summary>
        public void SetApplication(UIApplication uiApplication)
        {
            Version version = GetType().Assembly.GetName().Version;
            file.GeneratorVersionName = version.ToString();
            Autodesk.Revit.ApplicationServices.Application application = uiApplication.Application;
            file.AppVersionName = application.VersionName;
            file.AppVersionBuild = application.VersionBuild;
            file.AppLanguage = application.Language.ToString();
        }

        public void AddContents(ExportDocumentContents contents)
        {
            file.AddContents(contents.Contents);
        }

        /// <summary>
        /// The project position at the internal origin: feet to millimetres, angles to degrees.
        /// Without a location the values stay as they are.
        /// </summary>
        public void SetLocation(Document document)
        {
            if (document == null || document.ActiveProjectLocation == null) return;
            ProjectPosition projectPos = document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
            if (projectPos == null) return;

            file.ProjectLocation = new Point(projectPos.EastWest * DesignContents.UnitInMillimeter, projectPos.NorthSouth * DesignContents.UnitInMillimeter, projectPos.Elevation * DesignContents.UnitInMillimeter);
            file.Direction = Angle.ToDegree(projectPos.Angle);
            SiteLocation siteLocation = document.SiteLocation;
            if (siteLocation != null)
            {
                file.Latitude = Angle.Revise(Angle.ToDegree(siteLocation.Latitude));
                file.Longitude = Angle.Revise(Angle.ToDegree(siteLocation.Longitude));
                file.Elevation = siteLocation.Elevation * DesignContents.UnitInMillimeter;
            }
        }

        /// <summary>
        /// The string parameters of the project information.
        /// </summary>
        public void SetProjectInformation(Document document)
        {
            ProjectInfo projectInfo = document.ProjectInformation;
            if (projectInfo == null) return;

            foreach (RevitParameter parameter in ExportElement.GetRevitParameters(projectInfo))
            {
                Parameter source = projectInfo.LookupParameter(parameter.Name);
                if (source != null && source.StorageType == StorageType.String)
                {
                    file.ProjectInformation.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Saves the FromRevit file; the save section of the progress dialog follows the file's
        /// progress (0 to 100).
        /// </summary>
        public void Save(ProgressHandle progressHandle, string filename, uint version)
        {
            RevitContentsUpdateProgressHandler handler = delegate (int value)
            {
                ProgressDialog.SetValue(progressHandle, System.Math.Min(value, 100));
                return false;
            };
            file.UpdateProgress += handler;
            try
            {
                file.Save(filename, RevitFileType.FromRevit, version);
            }
            finally
            {
                file.UpdateProgress -= handler;
            }
        }
    }
}
