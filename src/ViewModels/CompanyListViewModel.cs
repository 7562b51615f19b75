/*
 * Backs a checklist of companies, loaded either through an open SQL connection or from a folder
 * path, and exposes commands that select all, none or invert each entry's check state. Both
 * constructors fill CompanyList first and throw if it comes back empty, so any instance that
 * exists has at least one company. SelectedCompanies turns the checked entries into a list of
 * database names. The back command hands control to the LoginViewModel passed in at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Zalvario.Common.WPF.ViewModelBase.Classes;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels;

/// <summary>
/// Both constructors pass null to the base class.
/// </summary>
internal class CompanyListViewModel : ViewModelBase
{
    private LoginViewModel    _loginViewModel;
    private MainWindowViewModel   _mainWindow;
    private SqlConnection     _sqlConnection;

    private ObservableCollection<SelectableCompanyViewModel> _companyList;
    public ObservableCollection<SelectableCompanyViewModel>  CompanyList
    {
        get => _companyList;
        set => SetProperty(ref _companyList, value);
    } // CompanyList
    
    private bool? _selectAll;
    public bool? SelectAll
    {
        get => _selectAll;
        set => SetProperty(ref _selectAll, value);
    } // SelectAll

    #region Back Button
    private RelayCommand _backButtonCommand;
    /// <summary>
    /// The command is built on first read and the same instance is returned on every later read;
    /// the same pattern backs the other commands.
    /// </summary>
    public  ICommand     BackButton => _backButtonCommand ??= new RelayCommand(CanDoBackButton, DoBackButton);

    private bool CanDoBackButton(object param)
    {
        return true;
    } // CanDoBackButton

    private void DoBackButton(object param)
    {
        // Does nothing when no login view model was supplied.
        _loginViewModel?.Show();
    } // DoBackButton
    #endregion

    #region SelectAllCommand
    private RelayCommand _selectAllCommandCommand;
    public ICommand SelectAllCommand =>
        _selectAllCommandCommand ??= new RelayCommand(CanDoSelectAllCommand, DoSelectAllCommand);

    private bool CanDoSelectAllCommand(object param)
    {
        return true;
    } // CanDoSelectAllCommand

    private void DoSelectAllCommand(object param)
    {
        foreach (SelectableCompanyViewModel selectableCompanyViewModel in CompanyList)
        {
            selectableCompanyViewModel.Selected = true;
        } // foreach
    } // DoSelectAllCommand
    #endregion

    #region SelectNoneCommand
    private RelayCommand _selectNoneCommandCommand;
    public ICommand SelectNoneCommand =>
        _selectNoneCommandCommand ??= new RelayCommand(CanDoSelectNoneCommand, DoSelectNoneCommand);

    private bool CanDoSelectNoneCommand(object param)
    {
        return true;
    } // CanDoSelectNoneCommand

    private void DoSelectNoneCommand(object param)
    {
        foreach (SelectableCompanyViewModel selectableCompanyViewModel in CompanyList)
        {
            selectableCompanyViewModel.Selected = false;
        } // foreach
    } // DoSelectNoneCommand
    #endregion

    #region ToggleSelectionCommand
    private RelayCommand _toggleSelectionCommandCommand;
    public ICommand ToggleSelectionCommand =>
        _toggleSelectionCommandCommand ??= new RelayCommand(CanDoToggleSelectionCommand, DoToggleSelectionCommand);

    private bool CanDoToggleSelectionCommand(object param)
    {
        return true;
    } // CanDoToggleSelectionCommand

    private void DoToggleSelectionCommand(object param)
    {
        // These loops walk CompanyList and change only each entry's Selected flag; the SelectAll
        // property is not updated by them.
        foreach (SelectableCompanyViewModel selectableCompanyViewModel in CompanyList)
        {
            // Each entry flips on its own, so with three companies checked as true, false, true
            // the result is false, true, false.
            selectableCompanyViewModel.Selected = !selectableCompanyViewModel.Selected;
        } // foreach
    } // DoToggleSelectionCommand
    #endregion

    /// <summary>
    /// Rebuilt on every read, so callers get a fresh snapshot; it is an empty list when nothing is
    /// checked.
    /// </summary>
    public List<string> SelectedCompanies =>
        CompanyList.Where((c) => c.Selected).Select((c) => c.DatabaseName).ToList();
    
    private void WhenPropertyChanged(object source, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
        } // switch
    } // WhenPropertyChanged

    private void OpenWorkbook(string fileName)
    {
        System.Diagnostics.Process.Start(fileName);
    } // OpenWorkbook

    public CompanyListViewModel(LoginViewModel loginViewModel, MainWindowViewModel mainWindow, SqlConnection sqlConnection) : base(null)
    {
        // The list is loaded before any field is set, so a failed or empty load leaves no
        // connection or view models stored.
        CompanyList = SelectableCompanyViewModel.GetList(sqlConnection);

        // An empty result means the login reaches no company, which is reported as an exception
        // instead of an empty screen.
        if (CompanyList.Count > 0)
        {
            // Sets the SelectAll property to true when the list loads; the entries' own Selected
            // flags are not touched here.
            SelectAll = true;

            _sqlConnection = sqlConnection;

            _loginViewModel = loginViewModel;
            _mainWindow     = mainWindow;

            PropertyChanged += WhenPropertyChanged;
        }
        else
        {
            throw new Exception("This login does not have access to any production GP company. Please make sure you are using the correct system database and the correct user login.");
        } // if-else
    } // CompanyListViewModel

    public CompanyListViewModel(LoginViewModel loginViewModel, MainWindowViewModel mainWindow, string folderPath) : base(null)
    {
        CompanyList = SelectableCompanyViewModel.GetList(folderPath);

        if (CompanyList.Count > 0)
        {
            SelectAll = true;

            // There is no connection in the folder-based case, so the stored connection is null.
            _sqlConnection = null;

            _loginViewModel = loginViewModel;
            _mainWindow     = mainWindow;

            PropertyChanged += WhenPropertyChanged;
        }
        else
        {
            throw new Exception("This login does not have access to any production GP company. Please make sure you are using the correct system database and the correct user login.");
        } // if-else
    } // CompanyListViewModel
} // CompanyListViewModel
