/*
 * Declares the settings contracts. A page loads from and commits to a model of type T and reports
 * an error text when it fails. A section groups pages and offers load, validate, commit, apply and
 * load-defaults steps.
 */
using System.Collections.Generic;
using System.Windows;

namespace UI.ViewKit
{
    public enum SettingsGroup
    {
        Common,
        Board
    }

    public interface ISettingsPage<in T>
    {
        void Load(T model);
        bool Commit(T model, out string error);
    }

    /// <summary>一个设置分区（含若干页）。</summary>
    public interface ISettingsSection
    {
        IReadOnlyList<SettingsSectionPage> Pages { get; }

        void Load();
        bool Commit(Window owner, string titleKey);    // 保存
        bool Validate(out string error);               // 保存前自检
        void Apply();                                  // 生效
        void LoadDefaults();                           // 载入默认值
    }
}
