/*
 * Declares the page's player state and builds the row template used to pick a player from a list.
 * The fields keep home and opposing players, benches, selections and search lists in integer- or
 * string-keyed dictionaries and observable collections. The template shows each Player as a round
 * image beside a name label. Tapping a row raises PlayerToBeChoosen_Clicked, and the label's font
 * and text both follow the player's SquadBench value.
 */
using DalnoLia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using HtmlAgilityPack;
using Xamarin.Forms;
using Newtonsoft.Json;
using DalnoLia.Controls;
using DalnoLia.Converters;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {

        public byte[] file;
        public byte[] file2;
        public List<string> interestingLinks_list;
        public ObservableCollection<Dictionary<int,Player>> a_player = new ObservableCollection<Dictionary<int,Player>>();
        public Dictionary<int, Player> home_player = new Dictionary<int, Player> { };
        public Dictionary<int, Player> ospa_player = new Dictionary<int, Player> { };
        public Dictionary<int, Player> home_bench = new Dictionary<int, Player> { };
        public Dictionary<int, Player> ospa_bench = new Dictionary<int, Player> { };
        public Dictionary<int, Player> selectedPlayersHome = new Dictionary<int, Player> { };
        public Dictionary<int, Player> selectedPlayersOspa = new Dictionary<int, Player> { };
        public bool transfer = true;
        public ObservableCollection<Player> players1 = new ObservableCollection<Player>();
        public ObservableCollection<Player> players2 = new ObservableCollection<Player>();

        public Player selectedPlayer = null;

        public Dictionary<string, Player> search_list = new Dictionary<string, Player>();
        public List<Player> squad_search_list = new List<Player>();

        public Dictionary<int, Player> home_team = new Dictionary<int, Player> { };
        public Dictionary<int, Player> away_team = new Dictionary<int, Player> { };

        private DataTemplate CreatePlayerChoiceTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own layout,
            // gesture recognizer and bindings, bound to that row's item.
            return new DataTemplate(() =>
            {
                // OnIdiom picks values by device type: a phone gets spacing 15 and padding 10, a
                // tablet gets 26 and 17.
                var layout = new StackLayout
                {
                    Spacing = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                    Padding = new OnIdiom<Thickness> { Phone = 10, Tablet = 17 },
                    Orientation = StackOrientation.Horizontal
                };

                var tap = new TapGestureRecognizer();
                // The "." path binds the parameter to the row's whole binding context, the Player
                // item itself, not to one of its properties.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                tap.Tapped += PlayerToBeChoosen_Clicked;
                layout.GestureRecognizers.Add(tap);

                var image = new CircleImage { Size = new OnIdiom<int> { Phone = 30, Tablet = 52 } };
                image.SetBinding(CircleImage.ImageProperty, "Image");
                layout.Children.Add(image);

                var label = new Label();
                // The label's ClassId carries the row's SquadBench value.
                label.SetBinding(Element.ClassIdProperty, "SquadBench");
                label.VerticalTextAlignment = TextAlignment.Center;

                object selectedPlayerConverter;
                // The page's own resources are searched first, and the application resources are
                // used when the page has none or lacks the "SelectedPlayer" key.
                if (Resources == null || !Resources.TryGetValue("SelectedPlayer", out selectedPlayerConverter))
                    Application.Current.Resources.TryGetValue("SelectedPlayer", out selectedPlayerConverter);
                label.SetBinding(Label.FontFamilyProperty, new Binding("SquadBench", converter: (IValueConverter)selectedPlayerConverter));

                // The converter receives Name and SquadBench in that order and combines them into
                // the shown text.
                label.SetBinding(Label.TextProperty, new MultiBinding
                {
                    Converter = new SelectedPlayerNameConverter(),
                    Bindings = { new Binding("Name"), new Binding("SquadBench") }
                });
                layout.Children.Add(label);

                // The layout is wrapped in a ViewCell because a list data template must produce a
                // Cell, not a bare view.
                return new ViewCell { View = layout };
            });
        }
    }
}
