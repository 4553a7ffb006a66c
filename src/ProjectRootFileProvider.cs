/*
 * File provider rooted at a directory found by searching upward from the application base
 * directory for the first segment of the target path. The returned root is that segment's
 * directory, not the full target path.
 */
using System.IO;
using System;
using System.Linq;
using Microsoft.Extensions.FileProviders;

namespace MileZo.TestingFramework
{
    /// <summary>
    /// 项目运行根目录
    /// 
    /// 主要使用场景为单元测试, 有些单元测试使用相对路径适配
    /// (没办法解决不同开发人员路径随意摆的问题)
    ///
    /// 相对于某个指定目录的文件管理类
    /// </summary>
    public class ProjectRootFileProvider: PhysicalFileProvider
    {
        /// <summary>
        /// 相对于某个指定目录的文件管理类
        /// </summary>
        /// <param name="targetPath">路径指向当前目录或根目录的子目录</param>
        public ProjectRootFileProvider(string targetPath)
            : base(GetRootPath(targetPath))
        {
           
        }
        
        private static string GetRootPath(string targetPath)
        {
            var rootPath = AppContext.BaseDirectory; 
            if (targetPath.IsNullOrEmpty())
            {
                return rootPath;
            }
                
            // Only the first segment is used. With '/' as the separator, "src/Data" searches for
            // "src".
            var systemFlag = targetPath.Split( Path.DirectorySeparatorChar).FirstOrDefault();

            var checkPath = Path.Combine(rootPath, systemFlag ?? "");
            // Each pass climbs one level. From base /r/t/bin/net6.0/ it checks
            // /r/t/bin/net6.0/src, then /r/t/bin/src, then /r/t/src, then /r/src.
            while (!Directory.Exists(checkPath))
            {
                // Near the filesystem root the search stops and returns the last checked path,
                // even if it doesn't exist.
                if (Directory.GetParent(checkPath)?.Parent == null)
                {
                    break;
                }
                    
                checkPath = Path.Combine(Directory.GetParent(checkPath)!.Parent!.FullName, systemFlag ?? "");
            }

            return checkPath;
        }
    }
}
