using Api.DTO;
using Microsoft.Maui.Controls.Shapes;
using MyDay.Services;
using MyDay.ViewModels;

namespace MyDay.Views
{
    [QueryProperty(nameof(TodosId), nameof(TodosId))]
    [QueryProperty(nameof(TodosDto), nameof(TodosDto))]
    public partial class TodosDetailPage : ContentPage
    {
        public Guid TodosId
        {
            get => ViewModel.EditTodo.TodoId;
            set => ViewModel.EditTodo = ViewModel.Todos.FirstOrDefault(t => t.TodoId == value) ?? ViewModel.EditTodo;
        }

        public TodoDto TodosDto
        {
            get => ViewModel.EditTodo.ToDTO();
            // value.Id is read directly, so a null DTO throws a NullReferenceException here.
            set => TodosId = value.Id;
        }

        /// <summary>
        /// The object return type fits the Func&lt;object&gt; that a DataTemplate constructor
        /// takes, and each call builds a new row, so no views are shared between steps.
        /// </summary>
        object LoadDataTemplate()
        {
            // The step body takes the remaining width, a fixed 6-unit column acts as a gap, and
            // the auto column sizes to the 32x32 remove button placed in column 2. The -2 left
            // margin shifts the whole row slightly to the left.
            return new Grid
            {
                Margin = new Thickness(-2, 0, 0, 0),
                ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = new GridLength(6) },
                new ColumnDefinition { Width = GridLength.Auto },
            },
                Children =
            {
                new Border
                {
                    // The body holds a 16x16 circle in column 0 and the Title label in column 1.
                    // The inner grid, the circle and the label each carry their own recognizer,
                    // and all three are routed to CompleteStep_Tapped.
                    Padding = new Thickness(14),
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = new Color(36, 36, 36, 255),
                    StrokeShape = new RoundRectangle
                    {
                        CornerRadius = new CornerRadius(8)
                    },
                    Stroke = Brush.Transparent,
                    Content= new Grid
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Star }
                        },
                        Padding = new Thickness(0, 3),
                        ColumnSpacing = 12,
                        VerticalOptions = LayoutOptions.Center,
                        GestureRecognizers =
                        {
                            CreateTapGesture(CompleteStep_Tapped)
                        },
                        Children =
                        {
                            InColumn(new Border
                            {
                                BackgroundColor = new Color(38, 38, 38, 255),
                                StrokeShape = new RoundRectangle
                                {
                                    CornerRadius = new CornerRadius(10)
                                },
                                HeightRequest = 16,
                                WidthRequest = 16,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center ,
                                Stroke=Brush.White,
                                GestureRecognizers =
                                {
                                    CreateTapGesture(CompleteStep_Tapped)
                                }
                            }, 0),
                            InColumn(BindTo(new Label
                            {
                                Margin = new Thickness(0, 2, 0, 0),
                                
                                VerticalOptions = LayoutOptions.Center,  // Ensure label is centered
                                VerticalTextAlignment = TextAlignment.Center,  // Vertical alignment of text
                                 GestureRecognizers =
                                {
                                    CreateTapGesture(CompleteStep_Tapped)
                                }
                            }, Label.TextProperty, nameof(Step.Title)), 1)
                        }
                    }
                },
                InColumn(new Border
                {
                    BackgroundColor = new Color(57, 43, 43, 255),
                    HeightRequest = 32,
                    WidthRequest = 32,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Stroke = new SolidColorBrush(new Color(57, 43, 43, 255)),
                    StrokeShape = new RoundRectangle
                    {
                        CornerRadius = new CornerRadius(25)
                    },
                    GestureRecognizers =
                    {
                        CreateTapGesture(RemoveStepBtn_Tapped)
                    },
                    Content = new Label
                    {
                        FontSize = 24,
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = "-",
                        TextColor = new Color(255, 118, 118, 255),
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(0, 0, 0, 0)
                    }
                }, 2)
            }
            };
        }

        /// <summary>
        /// Subscribing the handler to a new recognizer inside a method lets it be used within
        /// collection initializers, which accept only expressions.
        /// </summary>
        static TapGestureRecognizer CreateTapGesture(EventHandler<TappedEventArgs> handler)
        {
            var gesture = new TapGestureRecognizer();
            gesture.Tapped += handler;
            return gesture;
        }

        static T InColumn<T>(T view, int column) where T : BindableObject
        {
            // This sets the attached Grid.Column value, with a 0-based index, so the view can be
            // placed inline inside a Children initializer.
            Grid.SetColumn(view, column);
            return view;
        }

        static T BindTo<T>(T view, BindableProperty property, string path) where T : BindableObject
        {
            // This path is resolved against the view's BindingContext, which is each Step for
            // rows built from the template. OneWay means label edits never write back to it. Title
            // changes show only if the source raises PropertyChanged.
            view.SetBinding(property, new Binding(path, BindingMode.OneWay));
            // Returning the same instance allows nested calls such as InColumn(BindTo(label, ...),
            // 1), which is how the title label is placed.
            return view;
        }
    }
}
