/*
 * Abstract collection of projects of type T: subclasses create and list projects, while the base
 * adds projects with fresh ids, removes them, loads one from a folder, and walks all projects to
 * decide synchronization or gather every synchronizable document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Utils;
using PCLStorage;
using FileAccess = PCLStorage.FileAccess;

namespace BatMobile.Skeleton.Model
{
    public abstract class ProjectCollectionBase<T> where T : ProjectBase,new()
    {
        protected abstract T CreateProject(string id);
        public abstract Task<IEnumerable<T>> GetProjectListAsync();


        protected async Task<T> GetProject(IFolder ifolder)
        {
            // A folder is loaded only if it holds a file matching its name followed by the pattern
            // \..*; the project is then read by name, and null is returned when no file matches or
            // nothing of type T is read.
            var files = await IOHelper.GetFiles(ifolder.Path, ifolder.Name + @"\..*").NoSync();
            if (files.Any())
            {
                var project = LazySerialization.Get<T>(ifolder.Name) as T; 
                if (project != null)
                {
                    return project;
                }
            }
            return null;
        }

        public T AddProject()
        {
            // The id comes from IdFactory for type T; the project is only created, not saved.
            return AddProject(IdFactory.CreateId(typeof (T)));
        }

        public virtual T AddProject(string id)
        {
            return CreateProject(id);
        }
        
        public virtual async Task RemoveProjectAsync(T project)
        {
          await project.DeleteAsync().NoSync();
        }

        public virtual string GetPath()
        {
            return PathFactoryBase.ProjectsPath;
        }
       
        public virtual async Task<bool> IsSynchroNeeded(CancellationToken ct)
        {
            var projects = await GetProjectListAsync().NoSync();

            foreach (var project in projects)
            {
                // Unlike ProjectBase.IsSynchroNeeded, cancellation seen here ends the loop and
                // returns false instead of throwing; a cancel seen inside a project's check still
                // throws.
                if (ct.IsCancellationRequested)
                {
                    break;
                }
                if (await project.IsSynchroNeeded(ct).NoSync())
                    return true;
            }

            return false;
        }

        public virtual async Task<IEnumerable<ISynchronizable>> GetAllDocumentsAsync()
        {
            var docs = new List<ISynchronizable>();

            var projects = await GetProjectListAsync().NoSync();
            foreach (var project in projects)
            {
               
                // Each project precedes its own documents, so the result is grouped project by
                // project.
                docs.Add(project);
                docs.AddRange(await project.GetDocumentsAsync().NoSync());
            }

            return docs;
        }

      
    }
}
